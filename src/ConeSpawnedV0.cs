/*
 * Action that records where a cone appeared. It stores the position as three floats after the base
 * fields, so it adds 12 bytes to the base size.
 */
using System;
using System.IO;

using UnityEngine;

public class ConeSpawnedV0 : ActionV0
{
    public Vector3 pos;

    public ConeSpawnedV0()
    {

    }

    public override void Write(BinaryWriter writer)
    {
        base.Write(writer);
        writer.Write(pos.x);
        writer.Write(pos.y);
        writer.Write(pos.z);
    }

    public override void Read(BinaryReader reader)
    {
        base.Read(reader);
        // The read order x, y, z mirrors Write; changing one side alone shifts every value that
        // follows.
        pos.x = reader.ReadSingle();
        pos.y = reader.ReadSingle();
        pos.z = reader.ReadSingle();  
    }

    public override int GetBytesSize()
    {
        int size = base.GetBytesSize();
        return size + 4 + 4 + 4;
    }

    public override void Dump()
    {
        Debug.Log("Cone Spawned , Time = " + DateTime.FromOADate(Time) + " pos = " + pos.x + " " + pos.y + " " + pos.z);
    }
}
