/*
 * Serializes an action carrying a ushort count. Write appends it after the base fields, Read
 * restores it in order, and GetBytesSize adds 2.
 */
using System.IO;
using UnityEngine;
 
public class TyreBurstV0 : ActionV0
{
    public ushort count;

    public TyreBurstV0 ()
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

}
