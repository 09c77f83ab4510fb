/*
 * Marker action that carries only the ActionV0 base fields: Write, Read and GetBytesSize all defer
 * to the base, and Dump logs Time read as an OLE Automation date.
 */
using System;
using System.IO;

using UnityEngine;

public class ApplicationStartedV0 : ActionV0
{
    public ApplicationStartedV0()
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
        Debug.Log("ApplicationStartedV0 , Time = " + DateTime.FromOADate(Time) + " ");
    }

}
