/*
 * Payload-free action whose stream Write does nothing and whose Read returns itself.
 */
using System.IO;
using UnityEngine;

public class GameUpdatedV0 : ActionV0
{
	public GameUpdatedV0()
	{

	}

		

	public void Write(StreamWriter writer)
	{
	}

	public GameUpdatedV0 Read(StreamReader reader)
	{
		return this;
	}
}
