/*
 * Action that records a session's mode and difficulty. Each enum is narrowed to a single byte
 * after the base fields and cast back on Read, so GetBytesSize adds 2.
 */
using System;
using System.IO;

using UnityEngine;

public class SessionStartedV0 : ActionV0
{

	public GameSession.Mode mode;
    public SessionV0.GameDifficulty difficulty;

	public SessionStartedV0()
	{

	}

	public override void Write(BinaryWriter writer)
	{
		base.Write(writer);
		// Casting to byte keeps only the low 8 bits, so enum values must lie in 0–255;
		// GameDifficulty's values 0–3 fit.
		byte mode_byte = (byte)mode;
        byte difficulty_byte = (byte)difficulty;
        writer.Write(mode_byte);
        writer.Write(difficulty_byte);
	}

	public override void Read(BinaryReader reader)
	{
		base.Read(reader);
		mode = (GameSession.Mode)reader.ReadByte();
        difficulty = (SessionV0.GameDifficulty)reader.ReadByte();
	}

    public override int GetBytesSize()
    {
        int size = base.GetBytesSize();
        return size + 1 + 1;
    }

    public override void Dump()
    {
        Debug.Log("SessinStarted , Time = " + DateTime.FromOADate(Time) + " mode = " + mode + " difficulty = " + difficulty);
    }
}
