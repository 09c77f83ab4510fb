/*
 * Inherits DonutV01 unchanged, so its serialized form matches that class.
 */
using UnityEngine;

public class DonutV2 : DonutV01
{

    public DonutV2 ()
    {
    }

}
