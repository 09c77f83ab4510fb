/*
 * Inherits WheelieV0 unchanged, so it serializes the same period field.
 */
using UnityEngine;
 
public class WheelieV1 : WheelieV0
{

    public WheelieV1 ()
    {
    }


}
