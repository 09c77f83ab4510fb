/*
 * Serializes a goal with its position, player name, team, goal number and a grounded flag. Write
 * and Read share one field order, and GetBytesSize adds each field's width to the base size.
 */
using System;
using System.IO;
using UnityEngine;
 
public class GoalV2 : ActionV0
{
	public Vector3	pos; // where is the goal located ?
	public string 	byPlayer;
	public int 		team;
	public int 		goal;
	public bool     grounded;

    public GoalV2()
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
        // BinaryWriter stores the bool as one byte, 1 for true and 0 for false; GetBytesSize
        // counts this as the trailing 1.
        writer.Write (grounded);
    }

    public override void Read(BinaryReader reader)
    {		
        base.Read (reader);

        pos.x = reader.ReadSingle ();
        pos.y = reader.ReadSingle ();
        pos.z = reader.ReadSingle ();

        byPlayer = reader.ReadString();		
        team = reader.ReadInt32 ();

        goal = reader.ReadInt32 ();
        grounded = reader.ReadBoolean ();
    }

    public override int GetBytesSize()
    {
        int ret = base.GetBytesSize();
        ret += 4 + 4 + 4;
        // Length-prefixed UTF-8 name, then team, goal and the grounded byte.
        ret += GetStringBytesSize(byPlayer);
        ret += 4 + 4 + 1;
        return ret;
    }

    public override void Dump()
    {
        Debug.Log("GoalV2, Time = " + DateTime.FromOADate(Time) + " pos = " + pos.x + " " + pos.y + " " + pos.z);
    }
}
