/*
 * One key/value pair, written as Key then Value, the order the upload coroutine reads them back.
 */
using System.IO;

public class ServerPrefsObj
{
    public string Key;
    public string Value;

    public void Write(BinaryWriter w)
    {
        w.Write(Key);
        w.Write(Value);
    }
}
