/*
 * Serializes an action with two strings, id and bundle. Write writes id before bundle, Read reads
 * them back in that order, and GetBytesSize adds the size of each string to the base size.
 */
using System;
using System.IO;
using UnityEngine;
 
public class LikeUsedV0 : ActionV0
{
	/// <summary>
	/// Both strings start empty, because BinaryWriter.Write(string) rejects null and Write has no
	/// guard of its own.
	/// </summary>
	public string id = string.Empty;
	
	public string bundle = string.Empty;
	
    public LikeUsedV0 ()
    {
    }

    public override void Write (BinaryWriter writer)
    {		
        base.Write (writer);
		writer.Write (id);
		
		writer.Write (bundle);
    }
    
    public override void Read (BinaryReader reader)
    {		

        base.Read (reader);

        id = reader.ReadString ();
		
		bundle = reader.ReadString();
    }

    public override int GetBytesSize ()
    {
        int ret = base.GetBytesSize ();
        ret += GetStringBytesSize (id) + GetStringBytesSize (bundle);
        return ret;
    }

    public override void Dump ()
    {
        Debug.Log ("Like Used , Time = " + DateTime.FromOADate (Time) + "  id == " + id + " bundle == "+ bundle);
    }
}
