/*
 * Serializable record for one game mode: its lookup name, display name and icon.
 */
using UnityEngine;

[System.Serializable]
public class ModeData
{
    public string name;
    public string readableName;
    public string icon;
}
