/*
 * Serializes an ad-watched action as a car string, a nosReward byte and an adNetwork string,
 * written after the base data. Read takes them back in the same order, and GetBytesSize adds each
 * part's size.
 */
using System;
using System.IO;
using UnityEngine;
 
public class VideoAdWatchedV2 : ActionV0
{
	public bool nosReward;
	public string car = string.Empty;
	public string adNetwork;
	
    public VideoAdWatchedV2()
    {
    }

    public override void Write(BinaryWriter writer)
    {		
        base.Write (writer);
		
		if (string.IsNullOrEmpty(car))
		{
			writer.Write(string.Empty); // we might have newer clients with V1 events and older servers
		}
		else
		{
			writer.Write(car);
		}
		
		// nosReward is written as one byte, 1 or 0, and Read treats any byte other than 1 as
		// false.
		writer.Write(nosReward ? (byte)1 : (byte)0);
		
		// adNetwork has no null guard, so it must be set before Write runs.
		writer.Write(adNetwork);
    }
    
    public override void Read(BinaryReader reader)
    {		
        base.Read (reader);
		
		car = reader.ReadString();
		
		nosReward = reader.ReadByte() == 1;
		
		adNetwork = reader.ReadString();
    }

    public override int GetBytesSize()
    {
        int ret = base.GetBytesSize();
        ret += GetStringBytesSize(car);
        ret += 1;
        ret += GetStringBytesSize(adNetwork);
        return ret;
    }

    public override void Dump()
    {
        Debug.Log("VideoAdWatched V2 , Time = " + DateTime.FromOADate(Time) + " ");
    }
}
