/*
 * Marker action that adds no data: it writes, reads and sizes only the base fields, and Dump logs
 * Time via DateTime.FromOADate.
 */
using System;
using System.IO;

using UnityEngine;

public class HighestScoreV0 : ActionV0
{
    public HighestScoreV0()
    {

    }

    public override void Write(BinaryWriter writer)
    {
        base.Write(writer);
    }

    public override void Read(BinaryReader reader)
    {
        base.Read(reader);
    }

    public override int GetBytesSize()
    {
        int size = base.GetBytesSize();
        return size;
    }

    public override void Dump()
    {
        Debug.Log("HighestScore, Time = " + DateTime.FromOADate(Time));
    }
}
