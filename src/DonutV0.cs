/*
 * Serializes an action carrying a ushort count. Write appends the count after the base fields,
 * Read takes it back in the same order, and GetBytesSize adds its width to the base size.
 */
using System;
using System.IO;
using UnityEngine;
 
public class DonutV0 : ActionV0
{
    public ushort count;

    public DonutV0 ()
    {
    }

    public override void Write (BinaryWriter writer)
    {		
        base.Write (writer);
        writer.Write (count);
    }
    
    public override void Read (BinaryReader reader)
    {		
        base.Read (reader);
        count = reader.ReadUInt16 ();
    }

    public override int GetBytesSize ()
    {
        int ret = base.GetBytesSize ();
        // The ushort count adds 2 bytes.
        ret += 2;
        return ret;
    }

    public override void Dump ()
    {
        // Time is shown by converting it as an OLE Automation date.
        Debug.Log ("Donates  , Time = " + DateTime.FromOADate (Time) + " count = " + count);
    }
}
