/*
 * Serializes a goal action with a position. Write emits x, y and z as floats after the base data,
 * Read restores them in that order, and GetBytesSize adds their width.
 */
using System;
using System.IO;
using UnityEngine;
 
public class GoalV0 : ActionV0
{
    public Vector3	pos; // where is the goal located ?

    public GoalV0()
    {
    }

    public override void Write(BinaryWriter writer)
    {		
        base.Write (writer);

        writer.Write (pos.x);
        writer.Write (pos.y);
        writer.Write (pos.z);
    }
    
    public override void Read(BinaryReader reader)
    {		
        base.Read (reader);

        pos.x = reader.ReadSingle ();
        pos.y = reader.ReadSingle ();
        pos.z = reader.ReadSingle ();
    }

    public override int GetBytesSize()
    {
        int ret = base.GetBytesSize();
        // Three 4-byte floats, x, y and z, make 12 bytes beyond the base size.
        ret += 4 + 4 + 4;
        return ret;
    }

    public override void Dump()
    {
        Debug.Log("GoalV0, Time = " + DateTime.FromOADate(Time) + " pos = " + pos.x + " " + pos.y + " " + pos.z);
    }
}
