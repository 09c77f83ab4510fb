/*
 * Adds no fields, so Write, Read and the inherited size cover only the base action data.
 */
using System.IO;
using UnityEngine;
 
public class SnowManBurstedV2 : ActionV0
{

    public SnowManBurstedV2 ()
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
}
