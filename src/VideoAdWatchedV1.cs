using System;
using System.IO;
using UnityEngine;
 
/// <summary>
/// Ad watched record with a car name and a nos reward flag.
/// </summary>
public class VideoAdWatchedV1 : ActionV0
{
	public bool nosReward;
	public string car = string.Empty;
	
    public VideoAdWatchedV1()
    {
    }

    public override void Write(BinaryWriter writer)
    {		
        base.Write (writer);
		
		// Always writes a string, empty when the car is unset, so the layout never changes.
		if (string.IsNullOrEmpty(car))
		{
			writer.Write(string.Empty); // we might have newer clients with V1 events and older servers
		}
		else
		{
			writer.Write(car);
		}
		
		// The flag is stored as a byte 1 or 0, and Read treats only 1 as true.
		writer.Write(nosReward ? (byte)1 : (byte)0);
    }
    
    public override void Read(BinaryReader reader)
    {		
        base.Read (reader);
		
		// Reads the car first and then the flag, as in Write.
		car = reader.ReadString();
		
		nosReward = reader.ReadByte() == 1;
    }

    public override int GetBytesSize()
    {
        int ret = base.GetBytesSize();
		// The car string, then one byte for nosReward.
		ret += GetStringBytesSize(car) + 1;
        return ret;
    }

    public override void Dump()
    {
        Debug.Log("VideoAdWatched V1 , Time = " + DateTime.FromOADate(Time) + " ");
    }
}
