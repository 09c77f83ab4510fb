/*
 * Records an action that carries one float period. Write appends it after the base action data and
 * Read takes it back in the same order, so the two methods must stay in step.
 */
using System;
using System.IO;
using UnityEngine;
 
public class AirTimeV0 : ActionV0
{
    public float period;

    public AirTimeV0 ()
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
        Debug.Log ("AirTime , Time = " + DateTime.FromOADate (Time) + " period = " + period);
    }
}
