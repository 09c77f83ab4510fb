/*
 * Action that records a ball position, a ball direction and an Int32 goal value after the base
 * fields. Write emits six floats and then the int, and Read must take them in exactly that order.
 */
using System;
using System.IO;

using UnityEngine;

public class SaveGoalV0 : ActionV0
{
    public Vector3 ballPos;
    public Vector3 ballDir;
    public int goal;
    public SaveGoalV0()
    {

    }

    public override void Write(BinaryWriter writer)
    {
        base.Write(writer);
        writer.Write(ballPos.x);
        writer.Write(ballPos.y);
        writer.Write(ballPos.z);

        writer.Write(ballDir.x);
        writer.Write(ballDir.y);
        writer.Write(ballDir.z);

        // The int comes after all six floats: 6 × 4 + 4 gives the 28 bytes that GetBytesSize adds.
        writer.Write(goal);
    }

    public override void Read(BinaryReader reader)
    {
        base.Read(reader);
        ballPos.x = reader.ReadSingle();
        ballPos.y = reader.ReadSingle();
        ballPos.z = reader.ReadSingle();

        ballDir.x = reader.ReadSingle();
        ballDir.y = reader.ReadSingle();
        ballDir.z = reader.ReadSingle();

        goal = reader.ReadInt32();
    }

    public override int GetBytesSize()
    {
        int size = base.GetBytesSize();
        // Returns the base size plus the 28 bytes written above.
        size += 28;
        return size;
    }

    public override void Dump()
    {
        // Only Time is logged; the ball and goal data are not printed.
        Debug.Log("SaveGoalV0, Time = " + DateTime.FromOADate(Time));
    }
}
