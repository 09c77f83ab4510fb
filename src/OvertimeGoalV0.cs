/*
 * Carries only the base action data. Write and Read defer to the base, GetBytesSize returns the
 * base size unchanged, and Dump logs the OLE Automation time.
 */
using System;
using System.IO;
using UnityEngine;
 
public class OvertimeGoalV0 : ActionV0
{
	public OvertimeGoalV0()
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

    public override int GetBytesSize()
    {
        int ret = base.GetBytesSize();
        return ret;
    }

    public override void Dump()
    {
        Debug.Log("OvertimeGoalV0, Time = " + DateTime.FromOADate(Time));
    }
}
