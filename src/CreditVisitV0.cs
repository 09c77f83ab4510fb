/*
 * Action with no payload of its own; it serializes only the base fields, and Dump shows Time as a
 * DateTime using FromOADate.
 */
using System;
using System.IO;

using UnityEngine;

public class CreditVisitV0 : ActionV0
{
    public CreditVisitV0()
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
        Debug.Log("CreditVisitV0 , Time = " + DateTime.FromOADate(Time) + " ");
    }
}
