/*
 * Static helpers that keep level scores and lock states in PlayerPrefsWrapper, keyed by level
 * path. A score is stored under the path plus _Score and reads as 0 when missing; a lock state is
 * the string true or false stored under the path itself.
 */
using UnityEngine;

public class PlayerProgress {

	
	/// <summary>
	/// The static constructor creates this once, and the private constructor stops any other
	/// instance.
	/// </summary>
	public static PlayerProgress Instance;

    private PlayerProgress()
    { 
    }

    static PlayerProgress()
    {
        Instance = new PlayerProgress();
    }

    public static void SetScoreForLevel(string levelPath, float score)
    {
		
		string levelkey = levelPath + "_Score";
		PlayerPrefsWrapper.SetFloat(levelkey, score);
    }
    public static float GetScoreForLevel(string levelPath)
    {
		string levelkey = levelPath + "_Score";
        return PlayerPrefsWrapper.GetFloat(levelkey, 0.0f);


	}

    public static void UnlockLevel(string levelPath)
    {
        PlayerPrefsWrapper.SetString(levelPath, "true");
    }

    public static void LockLevel(string levelPath)
    {
        PlayerPrefsWrapper.SetString(levelPath, "false");
    }

    public static bool IsUnlocked(string levelPath)
    {
        bool result = false;

        // A stored value counts as unlocked only when it is exactly true. With no stored key, any
        // path containing Curve counts as unlocked and nothing is written. Any other path is
        // stored as false, so later calls find the key.
        if (PlayerPrefsWrapper.HasKey(levelPath))
        {
            string levelStat = PlayerPrefsWrapper.GetString(levelPath);
            if (levelStat == "true")
            {
                Debug.Log("level stat: " + levelStat);
                result = true;
            }
        }
        else if (levelPath.Contains("Curve"))
        {
            return true;// first track is always there
        }
        else
        {
            PlayerPrefsWrapper.SetString(levelPath, "false");
            result = false;
        }

        return result;
    }
}
