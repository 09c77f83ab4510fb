/*
 * Action that appends a position as three floats to the base fields, and reads them back in the
 * same x, y, z order.
 */
using System;
using System.IO;

using UnityEngine;

public class JumpOnV0 : ActionV0
{
    public Vector3 postion;
    public JumpOnV0()
    {

    }

    public override void Write(BinaryWriter writer)
    {
        base.Write(writer);
        writer.Write(postion.x);
        writer.Write(postion.y);
        writer.Write(postion.z);
    }

    public override void Read(BinaryReader reader)
    {
        base.Read(reader);
        // The x, y, z order here must stay in step with Write, or every later component shifts.
        postion.x = reader.ReadSingle();
        postion.y = reader.ReadSingle();
        postion.z = reader.ReadSingle();
    }

    public override int GetBytesSize()
    {
        int size = base.GetBytesSize();
        // Base size plus the three position floats.
        size += sizeof(float) * 3;
        return size;
    }

    public override void Dump()
    {
        Debug.Log("JumpOnV0, Time = " + DateTime.FromOADate(Time));
    }
}
