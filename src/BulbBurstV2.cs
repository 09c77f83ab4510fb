/*
 * Inherits BulbBurstV01 unchanged, so its serialized form matches that class.
 */
using UnityEngine;

public class BulbBurstV2 : BulbBurstV01
{

    public BulbBurstV2 ()
    {
    }
}
