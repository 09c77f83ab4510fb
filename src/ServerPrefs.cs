/*
 * Keeps key/value pairs and syncs them with the server's "Decals" store. Set queues pairs in a
 * static list, and a worker thread appends each one to a per-user file as two length-prefixed
 * strings. Once the user is signed in and has a token, the upload coroutine reads the whole file
 * into a dictionary, posts it as JSON, and truncates the file if the post succeeds. The download
 * coroutine fetches the stored values, copies only keys without a local value into
 * PlayerPrefsWrapper, and reapplies a matching projector entry to the garage car. The uploading
 * and Writing flags and a lock on writer keep reading and appending apart.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using UnityEngine;
using System.Collections;
using LitJson;

public class ServerPrefs : MonoBehaviour
{
    public class ServerPrefsReply
    {
        public Dictionary<string, string> Data;
        public string Error;
    }

    bool isUploading = false;

	Thread workerThread;
	bool stopThread;
	FileStream file;
	BinaryWriter writer;
	BinaryReader reader;
	/// <summary>
	/// Shared by Set on the calling thread and by the worker thread; every access is inside
	/// lock(toWrite).
	/// </summary>
	static List<ServerPrefsObj> toWrite = new List<ServerPrefsObj>();
	/// <summary>
	/// True while the upload coroutine reads and sends the file; the worker stops appending until
	/// it clears.
	/// </summary>
	static volatile bool uploading = false;
	/// <summary>
	/// True while the worker appends an entry; the upload coroutine waits for it to clear.
	/// </summary>
	public volatile bool Writing = false;

	public string url = ConfigFile.SERVER_URL + "TurboLeagueStore";
	static ServerPrefs Instance;

	void Awake()
	{
		Instance = this;
		DontDestroyOnLoad(gameObject);
		
	}

	// Use this for initialization
	void Start()
	{
		workerThread = new Thread(DoWriting);
		workerThread.Start();
		
		// One file per UserId, opened with OpenOrCreate so entries that were not sent survive a
		// restart.
		file = new FileStream(Application.persistentDataPath + "/" + ConfigFile.UserId + "_profile.data",FileMode.OpenOrCreate, FileAccess.ReadWrite);
		writer = new BinaryWriter(file);
		reader = new BinaryReader(file);
		
		Upload();
		Download();
	}

	void OnDestroy()
	{
		// The worker checks this flag between entries and between sleeps.
		stopThread = true;

		if (writer != null)
			writer.Close();
		
		if (reader != null)
			reader.Close();
	}

	public static void Set(string key, string value)
	{
		Debug.Log("ServerPrefs.Set( " + key + ", " + value + " ) ");
		ServerPrefsObj obj = new ServerPrefsObj();
		obj.Key = key;
		obj.Value = value;
		lock (toWrite)
		{
			toWrite.Add(obj);
		}
	}

	void DoWriting()
	{
		try
		{
			while (!stopThread)
			{
				while (toWrite.Count > 0 && uploading == false && !stopThread)
				{
					try
					{
						ServerPrefsObj obj = null;
						lock (toWrite)
						{
							// The entry is only peeked here and removed after a successful write,
							// so a failed write leaves it at the head to try again.
							obj = toWrite[0];
						}

						// The upload coroutine takes the same lock while it reads the file.
						lock (writer)
						{
							Writing = true;
							if (writer == null)
							{
								Thread.Sleep(100);
								continue;
							}
							obj.Write(writer);
							writer.Flush();
                            Debug.Log("ServerPrefsObj is written " + obj.Key +" , "+ obj.Value);
						}

						lock (toWrite)
						{
							toWrite.RemoveAt(0);
						}
						Writing = false;
					}
					catch (Exception ex)
					{
						Debug.LogException(ex);
						Writing = false;
					}
					Thread.Sleep(10);
				}

				Thread.Sleep(100);
			}
		}
		catch (Exception ex)
		{
			Debug.LogException(ex);
		}

	}

	public static void Upload()
	{
		// Returns without starting another loop if an upload is in progress at that moment.
		if (uploading)
			return;
		
		Instance.StartCoroutine(Instance.upload());
	}

	IEnumerator upload()
	{
		while (true)
		{
			// Sign-in and a token are checked again on every cycle.
			while (!Social.localUser.authenticated)
			{
				yield return null;
			}

			while (string.IsNullOrEmpty(ConfigFile.UserToken))
			{
				yield return null;
			}
			
			while (Writing)
			{
				yield return null;
			}
			
			uploading = true;
			if (file.Length > 0)
			{
				lock (writer)
				{
					file.Position = 0;
					Dictionary<string, string> data = new Dictionary<string, string>();
					// Later pairs overwrite earlier ones. For example, Set("a","1") followed by
					// Set("a","2") uploads {"a":"2"}.
					while (file.Position != file.Length)
					{
						string key = reader.ReadString();
						string value = reader.ReadString();
						data[key] = value;
					}
					string dataStr = JsonMapper.ToJson(data);
					
					var form = new WWWForm();
                    form.AddField("userID", ConfigFile.UserId);
					form.AddField("token", ConfigFile.UserToken);
					form.AddField("version", 0);
					form.AddField("bundle", GameConfig.bundleIdentifier);
					form.AddField("store", "Decals");
					form.AddField("data", dataStr);
					Debug.Log("Uploading " + dataStr + " userId :" + ConfigFile.UserId);
					WWW www = new WWW(url + "/save.jsp", form);
					// The lock is still held across this yield, so the worker blocks on
					// lock(writer) until the request finishes.
					yield return www;
					if (string.IsNullOrEmpty(www.error))
					{
						// Truncating after success drops only what was just sent.
						file.SetLength(0);
						Debug.Log("Upload declas succeed");
					}
					else
					{
						// After a failure, writing resumes at the end, and the same entries are
						// sent again on the next cycle.
						file.Position = file.Length;
						Debug.LogError("Upload failed..." + www.error);
					}
				}
				
			}
			
			uploading = false;
			yield return new WaitForSeconds(1);
		}

	}

    public static void Download()
    {
        Instance.StartCoroutine(Instance.download());
    }

    IEnumerator download()
    {
        // Records which user was last downloaded for.
        string lastIdUpdated = string.Empty;

        while (true)
        {
            while (!Social.localUser.authenticated)
            {
                yield return null;
            }

            while (string.IsNullOrEmpty(ConfigFile.UserToken))
            {
                yield return null;
            }

            lastIdUpdated = ConfigFile.UserId;

            var form = new WWWForm();
            form.AddField("userID", ConfigFile.UserId);
            form.AddField("token", ConfigFile.UserToken);
            form.AddField("version", 0);
            form.AddField("bundle", GameConfig.bundleIdentifier);
            form.AddField("store", "Decals");
            Debug.Log("Downloading decals userID :" + ConfigFile.UserId);
            WWW www = new WWW(url + "/get.jsp", form);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                Debug.Log("download decals succeed " + www.text);

                var reply = JsonMapper.ToObject<ServerPrefsReply>(www.text);
                if (string.IsNullOrEmpty(reply.Error))
                {
                    foreach (var key in reply.Data.Keys)
                    {
                        var localPrefs = PlayerPrefsWrapper.GetString(key);
                        // A value from the server is applied only where no local value exists, so
                        // local values take precedence.
                        if (string.IsNullOrEmpty(localPrefs))
                        {
                            string value = reply.Data[key];
                            PlayerPrefsWrapper.SetString(key, value);

                            if (CarInformations.garageCar != null)
                            {
                                string carId = CarInformations.garageCarId;
                                if(string.IsNullOrEmpty(carId))
                                {
                                    carId = CreateCarAction.defaultCar;
                                }
                                // Keys take the form carId + "_projector"; a match with the garage
                                // car is applied to its TextureProjector at once.
                                string car_body_model = carId + "_projector";
                                if (car_body_model == key)
                                {
                                    var tp = CarInformations.garageCar.GetComponent<TextureProjector>();
                                    tp.Set(value, 1);
                                }
                            }
                        }
                    }
                }
                else
                {
                    Debug.LogError("ServerPrefs Error " + reply.Error);
                }
            }
            else
            {
                Debug.LogError("Download decals failed..." + www.error);
            }

            // After one download, polls every 5 seconds and downloads again only when UserId
            // changes.
            while (lastIdUpdated == ConfigFile.UserId)
            {
                yield return new WaitForSeconds(5);
            }

            yield return new WaitForSeconds(1);
        }
    }

}
