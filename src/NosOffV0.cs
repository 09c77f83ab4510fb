/*
 * Action with no payload; it relies on the base fields only, and Dump logs Time through
 * DateTime.FromOADate.
 */
using System;
using System.IO;

using UnityEngine;

public class NosOffV0 : ActionV0
{
    public NosOffV0()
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
        Debug.Log("NosOffV0, Time = " + DateTime.FromOADate(Time));
    }
}
