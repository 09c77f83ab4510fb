/*
 * Two payload-free actions, V0 and V1, that serialize only the ActionV0 base fields and differ
 * solely in the label Dump logs, where Time is shown through DateTime.FromOADate.
 */
using System;
using System.IO;

using UnityEngine;

public class FalconSitsOnCarHoodV0 : ActionV0
{
    public FalconSitsOnCarHoodV0()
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
        Debug.Log("FalconSitsOnCarHoodV0 , Time = " + DateTime.FromOADate(Time) + " ");
    }
}

/// <summary>
/// Has the same fields, byte size and Write/Read behaviour as FalconSitsOnCarHoodV0; only the Dump
/// text differs.
/// </summary>
public class FalconSitsOnCarHoodV1 : ActionV0
{
    public FalconSitsOnCarHoodV1()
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
        Debug.Log("FalconSitsOnCarHoodV1 , Time = " + DateTime.FromOADate(Time) + " ");
    }
}
