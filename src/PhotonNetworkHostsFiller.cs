/*
 * Fills a scrolling list of room entries from either web rooms or Photon rooms, chosen by
 * NetworkLobby.UseWebRooms. On enable it either registers DoFilling as the web-room fetch callback
 * or runs FetchRooms, which connects, waits for the lobby and then refreshes every two seconds.
 * DoFilling pulls a sorted, filtered list, sets count and the status labels, then calls Drag with
 * zero. Drag turns vertical movement into a row index and calls updateRooms, which assigns rooms
 * to the child PhotonHostIcon components from that index.
 */
using System;
using System.Collections;
using System.Collections.Generic; 
using UnityEngine;


	public class PhotonNetworkHostsFiller :MonoBehaviour
	{
		public int count = 100;		
		public int rowsCount = 5;		
		public UILabel serversCount;		
		public UILabel connectingLabel;		
		public UILabel noserversLabel;		
		public UILabel waitingLabel;		
		public string noServersText = "No Servers Available";
		/// <summary>
		/// Scroll offset in rows; Drag keeps it between 0 and count - rowsCount when count exceeds
		/// rowsCount, and at 0 otherwise.
		/// </summary>
		public int index;		
		public string filter;		
		public Vector2 uiScale = Vector2.one;		
		public Vector2 cellSize;
		private List<string> serversName = new List<string>(); 
		
		
		public string Filter
		{ 
			get
			{
				return this.filter;
			}
			
			set
			{
				// Assigning the same filter again skips the refill; a new value refills the list
				// at once.
				if (this.filter == value)
				{
					return;
				}
				
				this.filter = value; 
				this.DoFilling();
			}
		}
		
		private string NoServersText
		{ 
			get
			{
				if (!ConfigFile.underDebugging)
					return this.noServersText;
				// Under debugging, the bundle version code times five is appended in brackets; for
				// example, code 12 shows "No Servers Available [60]".
				return string.Concat(this.noServersText, " [", GameConfig.androidBundleVersionCode * 5, "]");
			}
		}		
		GuiManager gui;
		private List<RoomInfo> rooms = new List<RoomInfo>();
		private List<WebRoomInfo> webRooms = new List<WebRoomInfo>();
		
		void Start()
		{
		    
		}
		
		void OnEnable()
		{
		    if (NetworkLobby.UseWebRooms)
		    {
		        // A new Action over DoFilling is built here and in OnDisable. C# delegates with
		        // the same target and method compare equal.
		        NetworkLobby.DoFetchingWebRooms(new Action(DoFilling));
		    }
		    else
		    {
		        this.StartCoroutine("FetchRooms");
		    }
		}
		
		void OnDisable()
		{
		    if (NetworkLobby.UseWebRooms)
		    {
		        NetworkLobby.StopFetchingWebRooms(new Action(DoFilling));
		    }
		    else
		    {
		        this.StopCoroutine("FetchRooms");
		    }
		}
		 
		private void updateRooms()
		{
			int roomCount;
		    if (!NetworkLobby.UseWebRooms)
		        roomCount = this.rooms.Count;
			else
		        roomCount = webRooms.Count;
			List<string> strs = new List<string>(); 
			PhotonHostIcon[] componentsInChildren = base.GetComponentsInChildren<PhotonHostIcon>(); 
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				// Icon i shows room i + index - 1. With index 0 the first icon gets -1 and is
				// blanked; with index 3 it shows the room at position 2, numbered 3.
				int roomIndex = i + this.index;
				roomIndex--;
				if (roomCount > roomIndex && roomIndex >= 0)
				{
                    if (!NetworkLobby.UseWebRooms)
                    {
					    RoomInfo item = this.rooms[roomIndex];
					    componentsInChildren[i].setRoom(item, roomIndex + 1, false);
					    strs.Add(item.name);
                    }
                    else
                    {
                        WebRoomInfo item = this.webRooms[roomIndex];
                        componentsInChildren[i].setRoom(item, roomIndex + 1, false);
                        strs.Add(item.GameId);
                    }
				}
				else
				{
					// Icons before the first room or past the last get a null room but still
					// receive their number.
					componentsInChildren[i].setRoom(null, roomIndex + 1, false);
				}
			}
			// serversName holds only the rooms placed on icons, not the whole list.
			this.serversName.Clear();
			this.serversName.AddRange(strs);
		}
		
		void DoFilling()
		{
		    if (NetworkLobby.UseWebRooms)
		    {
		        NetworkLobby.getSortedRoomsList(ref this.webRooms, this.filter);
		        // count drives both the labels below and the scroll limits in Drag.
		        this.count = this.webRooms.Count;
		    }
		    else
		    {
		        NetworkLobby.getSortedRoomsList(ref this.rooms, this.filter);
		        this.count = this.rooms.Count;
		    }


		    if (this.count == 0)
			{
				this.serversCount.gameObject.SetActive(false);
				this.connectingLabel.gameObject.SetActive(false);
				this.waitingLabel.gameObject.SetActive(false);
				this.noserversLabel.gameObject.SetActive(true);
			}
			else
			{
				this.noserversLabel.gameObject.SetActive(false);
				this.connectingLabel.gameObject.SetActive(false);
				this.waitingLabel.gameObject.SetActive(false);
				this.serversCount.gameObject.SetActive(true); 
				this.serversCount.text = string.Concat( this.count, string.Empty);
				this.serversCount.pivot = UIWidget.Pivot.Center;
				this.serversCount.mFixArabic = false;
			}
			// A zero drag re-clamps index and position to the new count and refreshes the icons.
			this.Drag(Vector2.zero); 
		}
        
		
		IEnumerator FetchRooms()
		{
			this.noserversLabel.gameObject.SetActive(false);
			this.waitingLabel.gameObject.SetActive(false);
			this.serversCount.gameObject.SetActive(false);
			this.connectingLabel.gameObject.SetActive(true); 
			// Connect is called only after the region search ends. The loop then polls every 0.2
			// s, first for a connection and then for the JoinedLobby state.
			while (NetworkLobby.FindingBestRegion)
			{
				yield return null;
			}
			NetworkLobby.Connect();
			while (!PhotonNetwork.connected)
			{
				yield return new WaitForSeconds(0.2f);
			}
			while (PhotonNetwork.connectionStateDetailed != ClientState.JoinedLobby)
			{
				yield return new WaitForSeconds(0.2f);
			}
			GuiManager.DestroyLastProgress();
			this.gui = UnityEngine.Object.FindObjectOfType(typeof(GuiManager)) as GuiManager;
			// This loop never exits on its own; OnDisable stops it through StopCoroutine.
			while (true)
			{
				if (this.gui == null)
				{
					this.gui = UnityEngine.Object.FindObjectOfType(typeof(GuiManager)) as GuiManager;
				}
				// While the lobby has no rooms, DoFilling is not called, and the waiting label is
				// shown after each one-second wait.
				while (NetworkLobby.IsRoomsListEmpty())
				{
					Debug.Log(string.Concat("wait rooms PhotonNetwork.connectionStateDetailed  is ", PhotonNetwork.connectionStateDetailed));
					yield return new WaitForSeconds(1f);
					this.noserversLabel.gameObject.SetActive(false);
					this.serversCount.gameObject.SetActive(false);
					this.connectingLabel.gameObject.SetActive(false);
					this.waitingLabel.gameObject.SetActive(true);
				}
				this.DoFilling(); 
				yield return new WaitForSeconds(2f);
			}
		}
		
		public void Drag(Vector2 delta)
		{
			// The delta is scaled per axis by uiScale, and only y is used. single is the candidate
			// vertical offset of this transform.
			Vector2 vector2 = Vector2.Scale(delta, this.uiScale);
			float single = base.transform.localPosition.y + vector2.y;
			if (this.count > this.rowsCount)
			{
				// Each full cellSize.y of offset becomes one row of index in the offset's
				// direction, and the offset moves back by that cell. With cellSize.y 40 and offset
				// 95, index gains 2 and 15 remains. The positive-size test stops a zero cell from
				// looping.
				while (this.cellSize.y > 0f && Mathf.Abs(single) > this.cellSize.y)
				{
					this.index += (single > 0f ? 1 : -1);
					single = Mathf.MoveTowards(single, 0f, this.cellSize.y);
				}
				this.index = Mathf.Clamp(this.index, 0, this.count - this.rowsCount);
				// At index 0 only non-negative offsets remain, and at the last index only
				// non-positive ones, so the list stops at both ends.
				if (this.index == 0)
				{
					single = Mathf.Max(single, 0f);
				}
				if (this.index >= this.count - this.rowsCount)
				{
					single = Mathf.Min(single, 0f);
				}
			}
			else
			{   
				// With no more rooms than rows, the list stays at its rest position.
				this.index = 0;
				single = 0f;
			}
			base.transform.localPosition = new Vector3(base.transform.localPosition.x, single, base.transform.localPosition.z);
			this.updateRooms();
		}
		
		public void Scroll(float delta)
		{
		}
	}
