using System;
using System.IO;

using UnityEngine;

/// <summary>
/// Loss result, tagged with the player's id string.
/// </summary>
public class FootballLoseV0 : ActionV0
{
    public string myId;
    public FootballLoseV0()
    {


    }

    public override void Write(BinaryWriter writer)
    {
        base.Write(writer);
        // A null id is replaced with an empty one so the write does not throw.
        if (string.IsNullOrEmpty(myId))
        {
            myId = string.Empty;
        }
        writer.Write(myId);
    }

    public override void Read(BinaryReader reader)
    {
        base.Read(reader);
        // Read order matches Write: base fields, then the id.
        myId = reader.ReadString();
    }

    public override int GetBytesSize()
    {
        int size = base.GetBytesSize();
        // The id is written as a 7-bit encoded length prefix followed by its UTF-8 bytes.
        int idBytes = System.Text.Encoding.UTF8.GetByteCount(myId ?? string.Empty);
        size += idBytes;
        do
        {
            size++;
            idBytes >>= 7;
        } while (idBytes != 0);
        return size;
    }

    public override void Dump()
    {
        Debug.Log("Football Lose, Time = " + DateTime.FromOADate(Time));
    }
}
