/*
 * Serializes an action with two float times, carHitTime and ballHitTime. Write emits them in that
 * order after the base data, Read restores them the same way, and GetBytesSize counts them.
 */
using System;
using System.IO;
using UnityEngine;
 
public class PoolShotGoalV0 : ActionV0
{
	public float carHitTime;
	public float ballHitTime;
	
    public PoolShotGoalV0()
    {
    }

    public override void Write(BinaryWriter writer)
    {		
        base.Write (writer);
        writer.Write(carHitTime);
		writer.Write(ballHitTime);
    }
    
    public override void Read(BinaryReader reader)
    {		
        base.Read (reader);
        carHitTime = reader.ReadSingle();
		ballHitTime = reader.ReadSingle();
    }

    public override int GetBytesSize()
    {
        // Two 4-byte floats add 8 bytes beyond the base size.
        int ret = base.GetBytesSize() + sizeof(float) * 2;
        return ret;
    }

    public override void Dump()
    {
        Debug.Log("PoolShotGoalV0, Time = " + DateTime.FromOADate(Time));
    }
}
