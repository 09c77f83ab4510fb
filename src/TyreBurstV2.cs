/*
 * Inherits TyreBurstV01 unchanged, so its serialized form matches that class.
 */
using UnityEngine;

public class TyreBurstV2 : TyreBurstV01
{

    public TyreBurstV2 ()
    {
    }

}
