/*
 * Carries only the base action data. Write and Read defer to the base, and Dump logs the time as
 * an OLE Automation date.
 */
using System;
using System.IO;
using UnityEngine;
 
public class NosUsedV0 : ActionV0
{
    public NosUsedV0 ()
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
        Debug.Log ("Nos Used , Time = " + DateTime.FromOADate (Time)+ " ");
    }
}
