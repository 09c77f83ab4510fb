/*
 * Asset listing the game modes, loaded from the "modesList" resource. The static helpers reload it
 * on each call and look entries up by name or index.
 */
using UnityEngine;

public class ModeListData : ScriptableObject
{
    public ModeData[] modes;

    /// <summary>
    /// Matches the name case-sensitively and returns an empty string when nothing matches.
    /// </summary>
    public string getModeReadableName(string mode)
    {
        foreach (ModeData data in modes)
        {
            if (data.name == mode)
            {
                return data.readableName;
            }
        }
        return string.Empty;
    }

    public static ModeListData Get()
    {
        ModeListData asset = (ModeListData)Resources.Load("modesList", typeof(ModeListData));
        return asset;
    }

    /// <summary>
    /// Unlike getModeReadableName, this compares names ignoring case, so "drift" finds "Drift"; it
    /// returns null when none matches.
    /// </summary>
    public static  ModeData GetDataOf(string mode)
    {
        ModeListData asset = (ModeListData)Resources.Load("modesList", typeof(ModeListData));
        ModeData data = null;
        foreach(ModeData d in asset.modes)
        {
            if(d.name.ToLower() == mode.ToLower())
            {
                return d;
            }            
        }
        return data;
    }

    /// <summary>
    /// Logs an error and returns null for any index outside 0 to modes.Length - 1.
    /// </summary>
    public static ModeData GetDataAt(int index)
    {
        if (index < 0)
        {
            Debug.LogError("ModeData index less than 0");
            return null;
        }

        ModeListData asset = (ModeListData)Resources.Load("modesList", typeof(ModeListData));

        if (index >= asset.modes.Length)
        {
            Debug.LogError("ModeData index is out of range");
            return null;
        }

        return asset.modes[index];
    }
}
