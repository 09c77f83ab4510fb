/*
 * Marker action with no fields; Write and Read only delegate to ActionV0's base serialization.
 */
using System.IO;

using UnityEngine;

public class MogaInitializedV0 : ActionV0
{
    public MogaInitializedV0()
    {

    }

    public override void Write(BinaryWriter writer)
    {
        base.Write(writer);
    }

    public override void Read(BinaryReader reader)
    {
        base.Read(reader);
    }
}
