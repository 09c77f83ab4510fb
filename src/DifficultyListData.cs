using UnityEngine;

// Difficulty list asset loaded from Resources/difficultiesList, like the mode list.
public class DifficultyListData : ScriptableObject
{
	public static DifficultyListData Get()
	{
		return (DifficultyListData)Resources.Load("difficultiesList", typeof(DifficultyListData));
	}
}
