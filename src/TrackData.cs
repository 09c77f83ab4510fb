/// <summary>
/// One track's entry in TrackListData; GetDataOf matches it by name.
/// </summary>
[System.Serializable]
public class TrackData
{
	public string name = string.Empty;
	public string readableName = string.Empty;
	public string icon = string.Empty;
	public int maxPlayers = 8;
	public bool free = true;
}
