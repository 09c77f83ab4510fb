/*
 * Posts the locally stored player name to the server's update_name.jsp endpoint from a coroutine
 * on a throwaway GameObject. UpdateName creates that object, marks it DontDestroyOnLoad so a scene
 * change does not end the request, and starts the coroutine. The coroutine destroys the object
 * once the request finishes.
 */
using System;
using System.Collections;
using UnityEngine;

public class NamePoster : MonoBehaviour
{
    public static void UpdateName()
    {
        var go = new GameObject("NamePoster");
        DontDestroyOnLoad(go);
        var np = go.AddComponent<NamePoster>();
        np.updateName();
    }

    void updateName()
    {
        StartCoroutine(_updateName());
    }

    IEnumerator _updateName()
    {
        string playerName = PlayerPrefsWrapper.GetString("playerName", string.Empty);
        playerName = playerName.Trim();

        // The name is trimmed first, so blank names and any casing of "player" return before any
        // request is made.
        if (string.IsNullOrEmpty(playerName) || playerName.ToLower().Equals("player"))
        {
            yield break;
        }

        WWWForm form = new WWWForm();
        form.AddField("userID", ConfigFile.UserId);
        form.AddField("bundle", GameConfig.bundleIdentifier);
        form.AddField("name", playerName);
        form.AddField("token", ConfigFile.UserToken);

        WWW www = new WWW(ConfigFile.SERVER_URL + "update_name.jsp", form);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            ;
        }
        else
        {
            Debug.LogError("Failed To update name");
        }

        Destroy(gameObject);
    }
}
