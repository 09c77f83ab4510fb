/*
 * Extends the SessionStartedV0 layout with a car string: a mode byte, a difficulty byte, then the
 * length-prefixed car name, all read back in that same order.
 */
using System;
using System.IO;

using UnityEngine;

public class SessionStartedV1 : ActionV0
{
    public GameSession.Mode mode;
    public SessionV0.GameDifficulty difficulty;
    public string car;

	public SessionStartedV1()
    {

    }

    public override void Write(BinaryWriter writer)
    {
        base.Write(writer);
        byte mode_byte = (byte)mode;
        byte difficulty_byte = (byte)difficulty;
        writer.Write(mode_byte);
        writer.Write(difficulty_byte);
        // car must be non-null here because BinaryWriter.Write(string) throws on null; unlike the
        // football actions, no empty-string substitution happens first.
        writer.Write(car);
    }

    public override void Read(BinaryReader reader)
    {
        base.Read(reader);
        mode = (GameSession.Mode)reader.ReadByte();
        difficulty = (SessionV0.GameDifficulty)reader.ReadByte();
        car = reader.ReadString();
    }

    public override int GetBytesSize()
    {
        int size = base.GetBytesSize();
        // Adds the two enum bytes and the length-prefixed car string to the base size.
        return size + 1 + 1 + GetStringBytesSize(car);
    }

    public override void Dump()
    {
        // Logs mode and difficulty but not car.
        Debug.Log("SessinStarted , Time = " + DateTime.FromOADate(Time) + " mode = " + mode + " difficulty = " + difficulty);
    }
}
