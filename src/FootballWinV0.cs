using System;
using System.IO;
using System.Text;

using UnityEngine;

/// <summary>
/// Win result, tagged with the player's id string.
/// </summary>
public class FootballWinV0 : ActionV0
{
    public string myId;

    public FootballWinV0()
    {
        

    }

    public override void Write(BinaryWriter writer)
    {
        base.Write(writer);
        // A null id becomes empty because BinaryWriter.Write(string) throws on null; this also
        // changes the stored field.
        if (string.IsNullOrEmpty(myId))
        {
            myId = string.Empty;
        }
        writer.Write(myId);
    }

    public override void Read(BinaryReader reader)
    {
        base.Read(reader);
        // An empty string comes back for ids that were null when written.
        myId = reader.ReadString();
    }

    public override int GetBytesSize()
    {
        int size = base.GetBytesSize();
        size += GetStringBytesSize(myId);
        return size;
    }

    private static int GetStringBytesSize(string value)
    {
        int byteCount = Encoding.UTF8.GetByteCount(value ?? string.Empty);
        int prefix = 1;
        for (uint v = (uint)byteCount; v >= 0x80; v >>= 7)
        {
            prefix++;
        }
        return prefix + byteCount;
    }

    public override void Dump()
    {
        Debug.Log("Football Win, Time = " + DateTime.FromOADate(Time));
    }
}
