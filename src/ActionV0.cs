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

	public virtual void Dump()
	{
		Debug.Log("Action , Time = " + DateTime.FromOADate(Time));
	}
}
