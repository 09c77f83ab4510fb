/*
 * Carries only the base action data. Write and Read defer to the base, and Dump logs the time
 * converted as an OLE Automation date.
 */
using System;
using System.IO;
using UnityEngine;
 
public class SmokeUsedV0 : ActionV0
{
    public SmokeUsedV0 ()
    {
    }

    public override void Write (BinaryWriter writer)
    {		
        base.Write (writer);
    }
    
    public override void Read (BinaryReader reader)
    {		
        base.Read (reader);
    }

    public override void Dump ()
    {
        Debug.Log ("SmokeUsedV0 Used , Time = " + DateTime.FromOADate (Time)+ " ");
    }
}
