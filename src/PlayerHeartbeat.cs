/*
 * Posts a heartbeat with the user id and bundle to the information server for as long as the
 * object lives, across scene loads. A reply without an error sets the wait before the next beat.
 * The wait is 60 seconds until a reply supplies one, and a failed request keeps the last interval.
 */
using UnityEngine;
using System.Collections;

public class PlayerHeartbeat : MonoBehaviour {
	
	void Start () {
        DontDestroyOnLoad(gameObject);
        StartCoroutine(wwwHeartBeat());
	}


	IEnumerator wwwHeartBeat()
	{
        var form = new WWWForm();
        form.AddField("userID", ConfigFile.UserId);
        form.AddField("bundle", GameConfig.bundleIdentifier);
        var temp_refreshInterval = 60;
		while (true)
		{
			var www = new WWW(ConfigFile.InformationServer+"heart_beat.jsp",form);
			yield return www;
            // Parse failures are logged, and the loop carries on with the previous interval.
            try
            {
                if (www != null && www.isDone && string.IsNullOrEmpty(www.error))
                {
                    var reply = LitJson.JsonMapper.ToObject<PlayerHeartReply>(www.text);
                    if (string.IsNullOrEmpty(reply.error))
                    {
                        temp_refreshInterval = reply.refresh;
                    }
                }
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }
			yield return new WaitForSeconds(temp_refreshInterval);
		}
	}

    public class PlayerHeartReply
    {
       public int refresh;
       public string error;
    }
}
