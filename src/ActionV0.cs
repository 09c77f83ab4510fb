// Base of every game-event log record: the event time (an OLE Automation date) and its binary form.
using System;
using System.IO;
using UnityEngine;

public class ActionV0
{
	public double Time;

	public virtual void Write(BinaryWriter writer)
	{
		writer.Write(Time);
	}

	public virtual void Read(BinaryReader reader)
	{
		Time = reader.ReadDouble();
	}

	public virtual int GetBytesSize()
	{
		return 8;
	}

	// A string as Write emits it: its UTF-8 length as a 7-bit encoded prefix, then its UTF-8 bytes.
	protected static int GetStringBytesSize(string value)
	{
		int byteCount = System.Text.Encoding.UTF8.GetByteCount(value ?? string.Empty);
		int prefix = 1;
		for (int v = byteCount; v >= 0x80; v >>= 7)
			prefix++;
		return prefix + byteCount;
	}

	public virtual void Dump()
	{
		Debug.Log("Action , Time = " + DateTime.FromOADate(Time));
	}
}
