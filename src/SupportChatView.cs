/*
 * Runs a polled support chat. Every updateInterval seconds, SendUserText posts the user id, name
 * and email, the number of real messages already held, and any pending typed message, then merges
 * the server's reply into supportMessages. Each received message is measured by rendering it into
 * the first icon. The list is then rebuilt so every message is preceded by one null placeholder
 * per extra line, letting index-based scrolling treat each line as a row. Drag shifts index in
 * whole cellSize.y steps and recycles the pooled SupportChatIcon children, then updateMessagesList
 * fills and positions them. The static instance lets SupportChatChecker see that the view is open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using LitJson;




public class SupportChatView : MonoBehaviour
{
	#region Inspecotr variables
	public GameObject iconPrefab;
	/// <summary>
	/// Length of supportMessages including null placeholders, set by DoFilling; Drag scrolls only
	/// when it exceeds rowsCount.
	/// </summary>
	public int count = 100;

	public int rowsCount = 5;

	public float updateInterval = 5f;

	public Vector2 uiScale = Vector2.one;

	public Vector3 cellSize;
	public UIInputDynamic userInput;
	#endregion

	public class SupportMessage
	{
		public string Message;
		public string Time;
		public string AdminName;
		/// <summary>
		/// Time parsed as a number and divided by 1000, so a Time of 1500000 gives 1500.
		/// </summary>
		public long TimeInSeconds;
		
		/// <summary>
		/// linesCount is the measured label lines minus one; previewsLines is the sum of linesCount
		/// over all earlier messages and offsets the icon vertically.
		/// </summary>
		public int linesCount;
		public int previewsLines;
	}
	
	private class SupportRespond
	{
		public SupportMessage[] Messages;
		public int NextUpdate;
		/// <summary>
		/// When true, the held messages are cleared before the reply's messages are appended.
		/// </summary>
		public bool Reset;
		public string Error;


	}
	private GuiManager gui;
	
	private bool downloadingNews = false;

	public List<SupportChatIcon>  children = new List<SupportChatIcon>();

	public List<SupportMessage> supportMessages = new List<SupportMessage>();

	/// <summary>
	/// First visible row in supportMessages, kept by Drag between 0 and count minus rowsCount.
	/// </summary>
	public int index = 0;
	/// <summary>
	/// Number of non-null entries, sent to the server as the from field.
	/// </summary>
	public int realCount = 0;
	public float updateTimer = 0f;

	public string DownLoadedText;

	public static SupportChatView instance;


	void Awake()
	{
		instance = this;
		this.updateTimer = this.updateInterval;
		StartCoroutine( NetworkLobby.getServerTime() );
	}

	void Start()
	{
		SupportChatIcon[] icns = this.GetComponentsInChildren <SupportChatIcon>();
		for ( int i = 0  ; i < icns.Length  ; i++ )
		{
			// Removes icons already under the view before building the pool, so the pool size
			// stays fixed.
			DestroyImmediate( icns[ i ].gameObject , true );

		}


		this.children.Clear();
		// The pool has rowsCount + 2 icons, and updateMessagesList fills them from index - 1
		// onward, so the row above the first visible row is covered too.
		for ( int i = 0 ; i < (this.rowsCount + 2) ; i++ )
		{
			GameObject child = Instantiate( this.iconPrefab ) as GameObject;
			child.name = this.iconPrefab.name + ( i + 1 ).ToString();
			child.transform.parent = this.transform;
			child.transform.localPosition = new Vector3( this.cellSize.x , -this.cellSize.y * i , 0f );
			this.children.Add( child.GetComponent <SupportChatIcon>() );
			UIPanel uIPanel = child.GetComponent <UIPanel>();
			if ( uIPanel )
			{
				DestroyImmediate( child.GetComponent <UIPanel>() , true );
			}

		}


	}

	private string userInputMsg = string.Empty;


	void OnEnable()
	{
		this.updateTimer = this.updateInterval;	
		this.downloadingNews = false;
	}

	void OnDisable()
	{
		StopCoroutine( "SendUserText" );


	}
	void DoSend()
	{
		// Queues non-empty input for the next request and sets the timer to the interval, so
		// Update sends on the next frame unless a request is already in flight.
		if ( !string.IsNullOrEmpty( userInput.text ) )
		{
			userInputMsg = userInput.text;
				userInput.text = string.Empty;
			updateTimer = updateInterval; 

		}
		
	}

	public bool selectedIsNull = false;
	void updateMessagesList()
	{
		int i = 0;

		// index0 walks supportMessages from one row above index; index1 starts at -1 and counts
		// rows for the vertical position.
		int	index0 = 	this.index-1;
		int index1 = -1;
		
		for ( int j = 0 ; j < this.children.Count ; j++ )
		{
			if ( this.supportMessages.Count > index0 && index0 >= 0 )
			{
				SupportMessage sM = supportMessages[ index0 ];
				if ( sM == null )
				{
					// On a null placeholder the same icon is retried with the next entry, so icons
					// land only on real messages; once the list ends, the remaining icons get
					// null.
					j--;
				}
				else
				{
					children[ j ].setSupportMessage( sM , index0 + 1 );
					// With linesCount 2, previewsLines 3 and cellSize.z 10, stepOffset is (1 + 3)
					// * 10 = 40, added to -cellSize.y * (index1 - 1).
					float stepOffset = ( sM.linesCount * 0.5f + sM.previewsLines ) * cellSize.z;
					children[ j ].transform.localPosition = new Vector3( this.cellSize.x , (-this.cellSize.y * (index1  - sM.linesCount*0.5f)+ stepOffset) , this.children[ j ].transform.localPosition.z );
				}
			}
			else
			{
				this.children[ j ].setSupportMessage( null , index0 + 1 );
			}
		

			index0++;
			index1++;
		}


	}
	private  void DoFilling()
	{
		realCount = 0;

		for ( int i = 0  ; i < supportMessages.Count  ; i++ )
		{
			if ( supportMessages[ i ] != null )
				realCount++;
		}

		this.count = this.supportMessages.Count;

		
		// Dragging by zero re-runs the offset clamps and refreshes the icons for the new count.
		Drag( Vector2.zero );
	}

	IEnumerator SendUserText()
	{


		WWWForm form = new WWWForm();
		string playerName = PlayerPrefsWrapper.GetString( "playerName" , "NoName!!" );
		string playerEmail = PlayerPrefsWrapper.GetString( "playerEmail" , "NoEmail!!" );
		string userId = ConfigFile.UserId;

		form.AddField( "userID" , userId );
		form.AddField( "playerName" , playerName );
		form.AddField( "playerEmail" , playerEmail );
		form.AddField( "from" , realCount );//real viewCount => instead of Index
		if ( !string.IsNullOrEmpty( userInputMsg ) )
		{
			form.AddField( "message" , userInputMsg );

			// Cleared once added, so a typed message is posted once even if the request fails.
			userInputMsg = string.Empty;
		}
		form.AddField( "bundle" , GameConfig.bundleIdentifier );
		
		WWW www = new WWW( ConfigFile.InformationServer + "PostSupport" , form );
		
		yield return www;
		
		if ( www != null && www.isDone )
		{
			if ( !string.IsNullOrEmpty( www.error ) )
			{
				
				Debug.LogError( "news error " + www.error );
				
			}
			else if ( string.IsNullOrEmpty( www.text ) )
			{
				Debug.LogError( "error Unexpected unswer from server!" );
				
			}
			else
			{
				DownLoadedText = www.text;
				SupportRespond supportReply = JsonMapper.ToObject <SupportRespond>( DownLoadedText );
				
				// The reply's NextUpdate becomes the polling interval.
				this.updateInterval = supportReply.NextUpdate;
				
				
				if ( supportReply.Reset )
				{
					supportMessages.Clear();
					DoFilling();
					index = count - rowsCount;
					// The large delta pushes the offset toward the end, so the view settles on the
					// newest rows.
					this.Drag( new Vector2( 1000f , 1000f ) );
				}
				
				if ( supportReply.Messages.Length > 0 )
				{
					for ( int i = 0  ; i < supportReply.Messages.Length  ; i++ )
					{
						
						supportReply.Messages[ i ].TimeInSeconds = long.Parse( supportReply.Messages[ i ].Time ) / 1000;

						// Each incoming message is rendered into the first pool icon only to read
						// back its line count; updateMessagesList later overwrites that icon.
						children[ 0 ].setSupportMessage( supportReply.Messages[ i ] , i );
						supportReply.Messages[ i ].linesCount = mathUtiles.ToInt( (children[ 0 ].linesCount - 1) );

					}

					this.supportMessages.AddRange( supportReply.Messages );
				

					// Rebuild: existing placeholders are dropped and each real message gets
					// linesCount fresh nulls before it. For example, A with linesCount 1 and B
					// with 0 give null, A, B, with previewsLines 0 for A and 1 for B.
					List <SupportMessage> tempMessages = new List <SupportMessage>();

					int totalLines = 0;

					for(int i = 0; i < supportMessages.Count; i++)
					{
						if ( supportMessages[i] == null )
							continue;

						for ( int j = 0  ; j < supportMessages[ i ].linesCount  ; j++ )
						{
							tempMessages.Add( null );
					       }

						tempMessages.Add(supportMessages[i]);
						supportMessages[ i ].previewsLines = totalLines;
						totalLines+= supportMessages[ i ].linesCount;
					}
					supportMessages.Clear();
					supportMessages.AddRange( tempMessages);

					DoFilling();
					// Jumps to the last page so new messages are in view.
					index = count - rowsCount;
					this.Drag( new Vector2( 1000f , 1000f ) );
				}
			}
			
			www = null;
		}
		
		
		this.downloadingNews = false;
		this.updateTimer = 0f;
		
		yield break;
	}
	
	public void Update()
	{



		// This timer drives the only request, which also carries typed messages; no new request
		// starts while one is in flight.
		if ( !downloadingNews)
		{
			
			updateTimer += Time.deltaTime;
			
			if ( updateTimer > updateInterval )
			{
				downloadingNews = true;
				StartCoroutine( SendUserText() );
			}
		}

	}



	public void Drag( Vector2 delta )
	{
		// delta is scaled per axis by uiScale, and only the y part moves the panel.
		Vector2 vector = Vector2.Scale( delta , this.uiScale );
		float offset = this.transform.localPosition.y + vector.y;
		if ( this.count > this.rowsCount )
		{
			// Each cellSize.y of offset moves index one row, forward for positive and back for
			// negative, and the offset shrinks by one row per pass. A drag of 2.5 rows moves index
			// by 2 and leaves half a row of offset.
			while ( Mathf.Abs( offset ) > this.cellSize.y )
			{
				int rowIndex = this.index;
				this.index = Mathf.Clamp( this.index + ((offset > 0f)
				                                      ? 1
					: -1) , 0 , this.count - this.rowsCount );
				int step = this.index - rowIndex;
				if ( step != 0 )
				{
					rowIndex = Mathf.Clamp( this.index , 0 , this.count - this.rowsCount );
					// The pool rotates only when the new top row is a real message; landing on a
					// placeholder sets selectedIsNull and keeps the icon order.
					selectedIsNull =  supportMessages[rowIndex] == null;
					if (supportMessages[rowIndex] != null)
					{
					if ( step > 0 )
					{
						// Moving forward sends the first icon to the end; moving back brings the
						// last icon to the front, so icons are reused rather than created.
						SupportChatIcon item = this.children[ 0 ];
						this.children.Remove( item );
						this.children.Add( item );
					}
					else
					{
						SupportChatIcon item2 = this.children[ this.children.Count - 1 ];
						this.children.Remove( item2 );
						this.children.Insert( 0 , item2 );
					}
					}
				}
				
				offset = Mathf.MoveTowards( offset , 0f , this.cellSize.y );
			}
			
			// At the first row a negative offset is cut to zero, and at the last row a positive
			// one, so the list cannot scroll past either end.
			if ( this.index == 0 )
			{
				offset = Mathf.Max( offset , 0f );
			}
			
			if ( this.index >= this.count - this.rowsCount )
			{
				offset = Mathf.Min( offset , 0f );
			}
		}
		else
		{
			// When all rows fit, the view is pinned to the top.
			this.index = 0;
			offset = 0f;
		}
		this.transform.localPosition = new Vector3( this.transform.localPosition.x , offset , this.transform.localPosition.z );
		updateMessagesList();
	}

	public void Scroll( float delta ){
		
	}



}
