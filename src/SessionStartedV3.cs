/*
 * Uses the SessionStartedV1 layout followed by a track string; Write, Read and GetBytesSize must
 * keep the order mode, difficulty, car, track.
 */
using System;
using System.IO;

using UnityEngine;

public class SessionStartedV3 : ActionV0
{
	public GameSession.Mode mode;
	public SessionV0.GameDifficulty difficulty;
	public string car;
	public string track;

	public SessionStartedV3()
	{

	}

	public override void Write(BinaryWriter writer)
	{
		base.Write(writer);
		byte mode_byte = (byte)mode;
		byte difficulty_byte = (byte)difficulty;
		writer.Write(mode_byte);
		writer.Write(difficulty_byte);
		writer.Write(car);
		// Like car, track must be non-null, since BinaryWriter.Write(string) throws on null.
		writer.Write(track);
    }

	public override void Read(BinaryReader reader)
	{
		base.Read(reader);
		mode = (GameSession.Mode)reader.ReadByte();
		difficulty = (SessionV0.GameDifficulty)reader.ReadByte();
		car = reader.ReadString();
		track = reader.ReadString();
	}

	public override int GetBytesSize()
	{
		int size = base.GetBytesSize();
		// Two enum bytes plus the encoded size of each string, as given by GetStringBytesSize.
		return size + 1 + 1 + GetStringBytesSize(car) + GetStringBytesSize(track);
	}

	public override void Dump()
	{
		Debug.Log("SessinStarted , Time = " + DateTime.FromOADate(Time) + " mode = " + mode + " difficulty = " + difficulty + " track = " + track);
	}
}
