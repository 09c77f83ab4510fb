/*
 * Action that stores a position as three floats after the base fields. Read restores them in the
 * same x, y, z order, and Dump logs only the time.
 */
using System;
using System.IO;

using UnityEngine;

public class JumpOffV0 : ActionV0
{
    public Vector3 postion;
    public JumpOffV0()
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
        // The order must match Write exactly, because the stream has no field markers to realign
        // on.
        postion.x = reader.ReadSingle();
        postion.y = reader.ReadSingle();
        postion.z = reader.ReadSingle();
    }

    public override int GetBytesSize()
    {
        int size = base.GetBytesSize();
        // Base size plus three floats for the position.
        size += sizeof(float) * 3;
        return size;
    }

    public override void Dump()
    {
        Debug.Log("JumpOffV0, Time = " + DateTime.FromOADate(Time));
    }
}
