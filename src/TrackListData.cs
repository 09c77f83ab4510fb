/*
 * Instance loads the asset once and caches it. The static helpers read its tracks array and return
 * null or an empty string when nothing matches.
 */
using System.Collections.Generic;
using UnityEngine;

// The list of tracks, an asset at Resources/TrackListData.
public class TrackListData : ScriptableObject
{
	private static TrackListData instance;

	public TrackData[] tracks = new TrackData[0];

	public static TrackListData Instance
	{
		get
		{
			if (instance == null)
				instance = Resources.Load<TrackListData>("TrackListData");
			return instance;
		}
	}

	public static TrackListData Get()
	{
		return Instance;
	}

	public static TrackData GetDataAt(int index)
	{
		TrackData[] t = Instance.tracks;
		return index >= 0 && index < t.Length ? t[index] : null;
	}

	public static TrackData GetDataOf(string name)
	{
		foreach (TrackData t in Instance.tracks)
			if (t.name == name)
				return t;
		return null;
	}

	public static string GetRandom()
	{
		TrackData[] t = Instance.tracks;
		// Random.Range's int upper bound is exclusive, so any index from 0 to Length-1 can be
		// picked.
		return t.Length == 0 ? string.Empty : t[Random.Range(0, t.Length)].name;
	}

	public static string GetRandomFreeTracks()
	{
		List<TrackData> free = new List<TrackData>();
		// Only tracks marked free are candidates; with none, the result is empty.
		foreach (TrackData t in Instance.tracks)
			if (t.free)
				free.Add(t);
		return free.Count == 0 ? string.Empty : free[Random.Range(0, free.Count)].name;
	}
}
