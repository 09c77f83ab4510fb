/*
 * Serializes a finish action with recorded positions and velocities. Write emits a short count,
 * then all positions, then all velocities, each as three floats. Read rebuilds both arrays in that
 * order, and GetBytesSize mirrors the layout.
 */
using System;
using System.IO;
using UnityEngine;

public class Race2FinishV1 : ActionV0
{
	public Vector3[] recordPos;
	public Vector3[] recordVel;
	public short recordCount;
	
    public Race2FinishV1 ()
    {
    }

    public override void Write (BinaryWriter writer)
    {		
        base.Write (writer);
		writer.Write(recordCount);
		// recordPos and recordVel must each hold at least recordCount entries; a zero or negative
		// count writes no vectors.
		for(int i=0;i<recordCount;i++)
		{
        	writer.Write (recordPos[i].x);
        	writer.Write (recordPos[i].y);
        	writer.Write (recordPos[i].z);
		}
		
		// All positions come before all velocities rather than being interleaved, and Read depends
		// on this grouping.
		for(int i=0;i<recordCount;i++)
		{
        	writer.Write (recordVel[i].x);
        	writer.Write (recordVel[i].y);
        	writer.Write (recordVel[i].z);
		}
    }
    
    public override void Read (BinaryReader reader)
    {		
        base.Read (reader);
		
		// The count is read first because it sizes both arrays before any vector is read.
		recordCount = reader.ReadInt16();
		recordPos = new Vector3[recordCount];
		recordVel = new Vector3[recordCount];
		
		for(int i=0;i<recordCount;i++)
		{
        	recordPos[i].x = reader.ReadSingle ();
        	recordPos[i].y = reader.ReadSingle ();
        	recordPos[i].z = reader.ReadSingle ();
		}
		
		for(int i=0;i<recordCount;i++)
		{
        	recordVel[i].x = reader.ReadSingle ();
        	recordVel[i].y = reader.ReadSingle ();
        	recordVel[i].z = reader.ReadSingle ();
		}
		
		
    }

    public override int GetBytesSize ()
    {
        int ret = base.GetBytesSize ();
        // The short count, then 12 bytes per position and 12 per velocity (none when the count is negative).
        ret += 2 + Math.Max (0, (int)recordCount) * 24;
        return ret;
    }

    public override void Dump ()
    {
        Debug.Log ("Race 2 Finish , Time = " + DateTime.FromOADate (Time)+ " ");
    }
}
