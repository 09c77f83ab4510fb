/*
 * Action that writes a car string after the base ActionV0 fields, and Read takes them back in the
 * same order.
 */
using System.IO;

public class BuyCarV0 : ActionV0
{

    public BuyCarV0()
    {

    }

    /// <summary>
    /// Starts empty rather than null because BinaryWriter.Write(string) throws on null.
    /// </summary>
    string car = string.Empty;

    public override void Write(BinaryWriter writer)
    {
        base.Write(writer);
        writer.Write(car);
    }

    public override void Read(BinaryReader reader)
    { 
        base.Read(reader);
        car = reader.ReadString();
    }

    public override int GetBytesSize()
    {
        int size = base.GetBytesSize();
        size += GetStringBytesSize(car);
        return size;
    }
}
