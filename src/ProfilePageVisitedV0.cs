/*
 * Marker action that serializes only the base fields; Write, Read and GetBytesSize add nothing,
 * and Dump logs Time as an OLE Automation date.
 */
using System;
using System.IO;

using UnityEngine;

public class ProfilePageVisitedV0 : ActionV0
{
    public ProfilePageVisitedV0()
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
        Debug.Log("ProfilePageVisitedV0 , Time = " + DateTime.FromOADate(Time) + " ");
    }
}
