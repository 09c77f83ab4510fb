/*
 * Records an action with a float period. Write appends it after the base data, Read restores it in
 * the same order, and GetBytesSize adds its width to the base size.
 */
using System;
using System.IO;
using UnityEngine;

public class ExtraTimeAddedV0 : ActionV0
{
    public float period;

    public ExtraTimeAddedV0()
    {
    }

    public override void Write(BinaryWriter writer)
    {		
        base.Write (writer);
        writer.Write (period);
    }
    
    public override void Read(BinaryReader reader)
    {		
        base.Read (reader);
        period = reader.ReadSingle ();
    }

    public override int GetBytesSize()
    {
        int ret = base.GetBytesSize();
        // sizeof(float) is 4, matching the bytes Write emits for period.
        ret += sizeof(float);
        return ret;
    }

    public override void Dump()
    {
        Debug.Log("ExtraTimeAddedV0, Time = " + DateTime.FromOADate(Time));
    }
}
