/*
 * Serializes a goal action with a hit position. Write emits x, y and z as floats after the base
 * data, Read restores them in that order, and GetBytesSize adds their width.
 */
using System;
using System.IO;
using UnityEngine;
 
public class LongGoalV0 : ActionV0
{
	public Vector3 hitPos;
	
    public LongGoalV0()
    {
    }

    public override void Write(BinaryWriter writer)
    {		
        base.Write (writer);

        writer.Write (hitPos.x);
        writer.Write (hitPos.y);
        writer.Write (hitPos.z);
    }
    
    public override void Read(BinaryReader reader)
    {		
        base.Read (reader);

        hitPos.x = reader.ReadSingle ();
        hitPos.y = reader.ReadSingle ();
        hitPos.z = reader.ReadSingle ();
    }

    public override int GetBytesSize()
    {
        int ret = base.GetBytesSize();
        // Three 4-byte floats make 12 bytes for hitPos.
        ret += sizeof(float) * 3;
        return ret;
    }

    public override void Dump()
    {
        Debug.Log("LongGoalV0, Time = " + DateTime.FromOADate(Time));
    }
}
