/*
 * Serializes a goal with its position, a player name, a team and a goal number. Write and Read use
 * the same field order, and GetBytesSize adds each field's width to the base size.
 */
using System;
using System.IO;
using UnityEngine;
 
public class GoalV1 : ActionV0
{
	public Vector3	pos; // where is the goal located ?
	public string byPlayer;
	public int team;
	public int goal;
	
    public GoalV1()
    {
    }

    public override void Write(BinaryWriter writer)
    {		
        base.Write (writer);

        writer.Write (pos.x);
        writer.Write (pos.y);
        writer.Write (pos.z);

		// BinaryWriter.Write(string) throws on null, so a null name is replaced with an empty
		// string; this also changes the field itself.
		if (string.IsNullOrEmpty(byPlayer))
		{
			byPlayer = string.Empty;
		}
		writer.Write(byPlayer);
		writer.Write (team);

		writer.Write (goal);
    }
    
    public override void Read(BinaryReader reader)
    {		
        base.Read (reader);

        pos.x = reader.ReadSingle ();
        pos.y = reader.ReadSingle ();
        pos.z = reader.ReadSingle ();

		// Read order must match Write: position, then name, then team, then goal.
		byPlayer = reader.ReadString();		
        team = reader.ReadInt32 ();

		goal = reader.ReadInt32 ();
    }

    public override int GetBytesSize()
    {
        int ret = base.GetBytesSize();
        ret += 4 + 4 + 4;
        ret += GetStringBytesSize(byPlayer) + 4 + 4;
        return ret;
    }

    public override void Dump()
    {
        Debug.Log("GoalV1, Time = " + DateTime.FromOADate(Time) + " pos = " + pos.x + " " + pos.y + " " + pos.z);
    }
}
