/*
 * Records an action with one float period. Write appends it after the base data and Read takes it
 * back in the same order, so the two methods must stay in step.
 */
using System;
using System.IO;
using UnityEngine;
 
public class WallWalkV0 : ActionV0
{
    public float period;

    public WallWalkV0 ()
    {
    }

    public override void Write (BinaryWriter writer)
    {		
        base.Write (writer);
        writer.Write (period);
    }
    
    public override void Read (BinaryReader reader)
    {		
        base.Read (reader);
        period = reader.ReadSingle ();
    }

    public override int GetBytesSize ()
    {
        int ret = base.GetBytesSize ();
        // BinaryWriter stores the float period as 4 bytes.
        ret += 4;
        return ret;

    }

    public override void Dump ()
    {
        Debug.Log ("Wheelie , Time = " + DateTime.FromOADate (Time) + " period = " + period);
    }
}
