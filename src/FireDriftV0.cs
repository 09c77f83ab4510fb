/*
 * Marks a drift with only the base action data. Read and Write add nothing, and Dump logs the time
 * as an OLE Automation date.
 */
using System;
using System.IO;
using UnityEngine;

public class FireDriftV0 : ActionV0
{
	// a drift has no specific data
	
    public FireDriftV0()
    {
    }

    public override void Write(BinaryWriter writer)
    {		
        base.Write (writer);
    }
    
    public override void Read(BinaryReader reader)
    {		
        base.Read (reader);
    }

    public override void Dump ()
    {
        Debug.Log ("Fire Drift At , Time = " + DateTime.FromOADate (Time)+ " ");
    }
}
