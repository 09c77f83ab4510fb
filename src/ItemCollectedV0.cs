/*
 * Serializes a collected-item action with a position and an int item id. Write emits x, y, z, then
 * the item after the base data, Read restores them in that order, and GetBytesSize counts them.
 */
using System;
using System.IO;
using UnityEngine;
 
public class ItemCollectedV0 : ActionV0
{

	public Vector3	pos; // where is the item ?
	public int item;
	
    public ItemCollectedV0 ()
    {
    }

    public override void Write (BinaryWriter writer)
    {		
        base.Write (writer);
        writer.Write (pos.x);
        writer.Write (pos.y);
        writer.Write (pos.z);
		writer.Write(item);
    }
    
    public override void Read (BinaryReader reader)
    {		
        base.Read (reader);
        pos.x = reader.ReadSingle ();
        pos.y = reader.ReadSingle ();
        pos.z = reader.ReadSingle ();
		// Read order mirrors Write: x, y, z, then the item id.
		item = reader.ReadInt32();
    }

    public override int GetBytesSize ()
    {
        int ret = base.GetBytesSize ();
        // Counts the 12 bytes of the position and the 4 bytes of the item id.
        ret += 4 + 4 + 4 + 4;
        return ret;
    }

    public override void Dump ()
    {
        Debug.Log ("Item Collected At , Time = " + DateTime.FromOADate (Time) + " pos = " + pos.x + " " + pos.y + " " + pos.z + " Item is " + item);
    }
}
