/*
 * Singleton that fetches a Google+ profile's image metadata, then downloads the picture into the
 * static image texture. It finally hands the texture to a target object through SendMessage. Get
 * relies on an instance having run Awake, and the requests run as coroutines on that instance.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class GoogleAvatar : MonoBehaviour
{
	public int imageSize = 100;

	public static bool imageIsDefault;
	public static Texture2D image;		// static to be visible from any instance
	public static GoogleAvatar Instance = null;

	// Use this for initialization
	void Awake ()
	{
		Instance = this;
	}
	
	void Start ()
	{
	}

	/// <summary>
	/// Instance holds whichever component ran Awake last.
	/// </summary>
	public static void Get(string id, GameObject go, string callback)
	{
		Instance.StartCoroutine(Instance.GetAvatarRoutine(id, go, callback));
	}
	
	public IEnumerator GetAvatarRoutine(string id, GameObject go, string callback)
	{
		yield return StartCoroutine(GetAvatarInfo(id));
		// image is shared by all calls and only overwritten on a successful download.
		// RequireReceiver logs an error if go has no callback method.
		if(image != null)
			go.SendMessage(callback, image, SendMessageOptions.RequireReceiver);
	}

#region GooglePlus api functions
	public IEnumerator GetAvatarInfo(string id)
	{
		string _id = utiles.GetFirstPartId( id );
		string url = "https://www.googleapis.com/plus/v1/people/" + _id + "?fields=image&key=" + ConfigFile.APIKey;
		
		WWW www = new WWW(url); // Send request
		yield return www;
		
		if (string.IsNullOrEmpty(www.error)) {
			GoogleImage av = JsonMapper.ToObject<GoogleImage>(www.text);
			// With imageSize 100, "sz=50" in the URL becomes "sz=100". A URL without "sz=50" is
			// left unchanged.
			av.image.url = av.image.url.Replace("sz=50", "sz=" + imageSize);
			imageIsDefault = av.image.isDefault;

			yield return StartCoroutine(DownloadImage(av.image.url));
		} else
			Debug.LogError("error in getting image of " + _id + ": " + www.error);
	}

	public IEnumerator DownloadImage(string url)
	{
		WWW www = new WWW(url); // Send request
		yield return www;
		
		if (string.IsNullOrEmpty(www.error))
		{
			image = www.texture;
		} else
			Debug.LogError(www.error);
	}
#endregion
}
