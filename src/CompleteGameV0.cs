/*
 * Payload-free action whose serialization and size come wholly from ActionV0, with Dump printing
 * Time converted through DateTime.FromOADate.
 */
using System;
using System.IO;

using UnityEngine;

public class CompleteGameV0 : ActionV0
{
    public CompleteGameV0()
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
        Debug.Log("CompleteGame, Time = " + DateTime.FromOADate(Time));
    }
}
