/*
 * Action that records a spawn position as three floats and an Int32 item id after the base fields.
 * Read consumes them in that order, and Dump logs both.
 */
using System;
using System.IO;

using UnityEngine;

public class ItemSpawnedV0 : ActionV0
{
    public Vector3 pos;

    public int item;

    public ItemSpawnedV0()
    {

    }

    public override void Write(BinaryWriter writer)
    {
        base.Write(writer);
        writer.Write(pos.x);
        writer.Write(pos.y);
        writer.Write(pos.z);
        // Written last, so Read must take the item id only after the three position floats.
        writer.Write(item);
    }

    public override void Read(BinaryReader reader)
    {
        base.Read(reader);
        pos.x = reader.ReadSingle();
        pos.y = reader.ReadSingle();
        pos.z = reader.ReadSingle();
        item = reader.ReadInt32();
    }

    public override int GetBytesSize()
    {
        int size = base.GetBytesSize();
        // Adds the 12 bytes of the position and the 4-byte item id to the base size.
        return size + 4 + 4 + 4 + 4;
    }

    public override void Dump()
    {
        Debug.Log("Item Spawned , Time = " + DateTime.FromOADate(Time) + " pos = " + pos.x + " " + pos.y + " " + pos.z + " Item is " + item);
    }
}
