/*
 * Polls the information server for the player's unread support replies and shows a count badge
 * while no SupportChatView instance exists. Update adds up time and, once the total passes
 * updateInterval, starts one checkForNewSupport request. The downloadingNews flag blocks further
 * requests until that coroutine resets the flag and the timer. The reply's NextUpdate replaces
 * updateInterval, so the server sets the polling rate. While a SupportChatView instance exists,
 * the badge is hidden and polling is skipped.
 */
using System.Collections;
using UnityEngine;

using LitJson;

public class SupportChatChecker : MonoBehaviour
{

	private class UnreadReply
	{
		public string Error;
		public int Unread;
		public int NextUpdate;
	}

	public UILabel chatCountLabel;
	public float updateInterval = 5f;
	public GameObject guiObject;

	public float updateTimer = 0f;

	public int unreadCount = 0;

    public string DownLoadedText;

    private SupportChatView suportViewer = null;
    private bool downloadingNews = false;

	void Awake()
	{
		// Starting the timer at the interval lets the first request go out as soon as one frame's
		// delta pushes it past.
		updateTimer = updateInterval;

		if ( guiObject == null )
		{
			guiObject = transform.GetChild( 0 ).gameObject;
		}

		guiObject.SetActive( false );
	}

	void Start()
	{
	}

	void OnEnable()
	{
	}
	void OnDisable()
	{
	}

	void DoSend()
	{
	}



	IEnumerator checkForNewSupport()
	{
		WWWForm form = new WWWForm();
		string playerName = PlayerPrefsWrapper.GetString( "playerName" , "NoName!!" );
		string userId = ConfigFile.UserId;
		
		form.AddField( "userID" , userId );
		form.AddField( "bundle" , GameConfig.bundleIdentifier );
		
		WWW www = new WWW( ConfigFile.InformationServer + "UnreadSupport" , form );
		
		yield return www;
		
		if ( www != null && www.isDone )
		{
			if ( !string.IsNullOrEmpty( www.error ) )
			{
				Debug.LogError( "support error " + www.error );
			}
			else if ( string.IsNullOrEmpty( www.text ) )
			{
				guiObject.SetActive( false );
			}
			else
			{
				DownLoadedText = www.text;
				UnreadReply unreadReply =  JsonMapper.ToObject <UnreadReply>( DownLoadedText );
				updateInterval  = unreadReply.NextUpdate;
				unreadCount = unreadReply.Unread;
				chatCountLabel.text = unreadCount + string.Empty;
				// The badge shows only for a non-zero count.
				guiObject.SetActive( unreadCount != 0 );

				
				
			
			}
			
			www = null;
		}
		
		
		this.downloadingNews = false;
		this.updateTimer = 0f;
		
		yield break;
	}
	public void Update()
	{
		if ( SupportChatView.instance )
		{
			if ( suportViewer == null )
			{
				suportViewer = SupportChatView.instance;
				guiObject.SetActive( false );

				// downloadingNews is cleared here so polling can start again if the view instance
				// later goes away.
				StopCoroutine( "checkForNewSupport" );
				downloadingNews = false;
			}

			return;
		}
		
		if ( ! this.downloadingNews )
		{
			
			this.updateTimer += Time.deltaTime;
			
			if ( this.updateTimer > this.updateInterval )
			{
				downloadingNews = true;
				StartCoroutine( checkForNewSupport() );
			}
		}
		
	}
}
