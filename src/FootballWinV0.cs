/*
 * Action that stores a player id string after the base fields. Write, Read and GetBytesSize all
 * handle that one string after the base.
 */
using System;
using System.IO;

using UnityEngine;

public class FootballWinV0 : ActionV0
{
    public string myId;

    public FootballWinV0()
    {
        

    }

    public override void Write(BinaryWriter writer)
    {
        base.Write(writer);
        // Replaces a null id with an empty string before writing, since BinaryWriter.Write(string)
        // rejects null; the field itself is updated.
        if (string.IsNullOrEmpty(myId))
        {
            myId = string.Empty;
        }
        writer.Write(myId);
    }

    public override void Read(BinaryReader reader)
    {
        base.Read(reader);
        myId = reader.ReadString();
    }

    public override int GetBytesSize()
    {
        int size = base.GetBytesSize();
        size += GetStringBytesSize(myId);
        return size;
    }

    public override void Dump()
    {
        Debug.Log("Football Win, Time = " + DateTime.FromOADate(Time));
    }
}
