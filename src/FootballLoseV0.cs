/*
 * Action that records a player id string after the base ActionV0 fields and reads it back in that
 * same order.
 */
using System;
using System.IO;

using UnityEngine;

public class FootballLoseV0 : ActionV0
{
    public string myId;
    public FootballLoseV0()
    {


    }

    public override void Write(BinaryWriter writer)
    {
        base.Write(writer);
        // A null id would make BinaryWriter.Write(string) throw, so it is swapped for an empty
        // string; the field keeps that value afterwards.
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
        Debug.Log("Football Lose, Time = " + DateTime.FromOADate(Time));
    }
}
