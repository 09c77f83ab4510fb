/*
 * Base class for serialized session actions: subclasses set TypeId, extend Write and Read, and
 * override Apply as a coroutine.
 */
using UnityEngine;
using System.IO;
using System.Collections;

public class GameAction {

	internal int TypeId;
	internal float Time;

	public GameAction()
	{
		TypeId = 0;
	}
	
	public virtual IEnumerator Apply(GameSession session)
	{
		Debug.LogError("Not implemented : " + TypeId);
		yield break;
	}
	
	public virtual IEnumerator CachedApply(GameSession session)
	{
		Debug.LogError("Not implemented : " + TypeId);
		yield break;
	}
	
	public virtual int GetMemSize()
	{
		return 4;
	}
	
	public virtual void Dump()
	{
		Debug.Log("GameAction , Time == " + Time);
	}
	
	public virtual void Write(BinaryWriter w)
	{
		w.Write(TypeId);
		w.Write(Time);
	}
	
	/// <summary>
	/// Read starts at Time, not TypeId, so the caller must already have consumed the TypeId that
	/// Write puts first.
	/// </summary>
	public virtual void Read(BinaryReader r)
	{
		Time = r.ReadSingle();
	}
	
}
