/*
 * Serializes a save action with a ball position, a ball direction, a goal number and a grounded
 * flag. Write and Read share this field order, and GetBytesSize adds each field's width to the
 * base size.
 */
using System;
using System.IO;
using UnityEngine;
 
public class SaveGoalV1 : ActionV0
{
    public Vector3 ballPos;
    public Vector3 ballDir;
    public int goal;
    public bool grounded;
	
    public SaveGoalV1()
    {
    }

    public override void Write(BinaryWriter writer)
    {		
        base.Write (writer);

        writer.Write (ballPos.x);
        writer.Write (ballPos.y);
        writer.Write (ballPos.z);

        writer.Write (ballDir.x);
        writer.Write (ballDir.y);
        writer.Write (ballDir.z);

        writer.Write (goal);
        writer.Write (grounded);
    }
    
    public override void Read(BinaryReader reader)
    {		
        base.Read (reader);

        ballPos.x = reader.ReadSingle ();
        ballPos.y = reader.ReadSingle ();
        ballPos.z = reader.ReadSingle ();
		
        ballDir.x = reader.ReadSingle ();
        ballDir.y = reader.ReadSingle ();
        ballDir.z = reader.ReadSingle ();

        goal = reader.ReadInt32 ();
        // ReadBoolean reads the single byte that Write(bool) emitted.
        grounded = reader.ReadBoolean();
    }

    public override int GetBytesSize()
    {
        int ret = base.GetBytesSize();
        // 6 floats (24 bytes) plus an int (4) plus a bool (1) give 29 bytes beyond the base,
        // matching Write.
        ret += sizeof(float) * 6 + sizeof(int) + sizeof(bool);
        return ret;
    }

    public override void Dump()
    {
        Debug.Log("SaveGoalV1, Time = " + DateTime.FromOADate(Time));
    }
}
