/*
 * One track entry in a draggable grid. Start titles the entry's PageInfo from the TrackListData
 * entry at index, deactivates the entry when there is no data, and finds the UIGridSelected on the
 * drag camera. The first click only selects the entry. A click on the entry that is already
 * selected saves gameTrack, deactivates the whole UI root and loads the track. pingAndGo pings
 * ConfigFile.PingHost behind a loading indicator, then sets gameTime from the difficulty and
 * creates a multiplayer game.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TrackButton : MonoBehaviour
{
	public int index;
	public TrackButton right;
	public TrackButton left;
	public int guiIndex;
	UIGridSelected uiGridSelected;

	void Start()
	{
		TrackData td = TrackListData.GetDataAt(index);
		if (index == 0)
		{
			string gameTrack = PlayerPrefsWrapper.GetString("gameTrack", string.Empty);
			if (gameTrack == string.Empty)
			{
				gameTrack = td.name;
			}
		}
		PageInfo pageInfo = gameObject.GetComponent<PageInfo>();
		if (pageInfo == null)
		{
			pageInfo = gameObject.AddComponent<PageInfo>();
		}
		if (td == null)
		{
			gameObject.SetActive(false);
			return;
		}
		pageInfo.Title = td.readableName;
		UIDragCamera camera = GetComponent<UIDragCamera>();
		// Requires a UIDragCamera on this object whose draggableCamera carries UIGridSelected.
		// OnClick depends on this reference.
		uiGridSelected = camera.draggableCamera.GetComponent<UIGridSelected>();
	}

	void OnClick()
	{
		if (uiGridSelected.Selected != gameObject)
		{
			uiGridSelected.Selected = gameObject;
			return;
		}
		TrackData td = TrackListData.GetDataAt(index);
		if (td != null)
		{
			PlayerPrefsWrapper.SetString("gameTrack", td.name);
			PlayerPrefsWrapper.Save();
			transform.root.gameObject.SetActiveRecursively(false);
			base.enabled = false;
			string trackName = td.name;
			ProgressLoadingLevel.loadLevel(trackName, false);
			Debug.Log("Go is called ");
		}
		else
		{
			Debug.LogError("ModeButton wrong mode data");
		}
	}

	IEnumerator pingAndGo()
	{
		Manager m = FindObjectOfType(typeof(Manager)) as Manager;
		if (m)
		{
			m.ShowLoading("ping master server");
		}
		NetworkLobby lobby = (NetworkLobby)FindObjectOfType(typeof(NetworkLobby));
		Ping tester = new Ping(ConfigFile.PingHost);
		float oldTime = Time.realtimeSinceStartup;
		// Checks once per second and gives up at the first check after more than five seconds.
		while (tester.isDone == false)
		{
			float t = Time.realtimeSinceStartup;
			if ((t - oldTime) > 5)
			{
				break;
			}
			yield return new WaitForSeconds(1);
		}
		if (m)
		{
			m.HideLoading("ping master server");
		}

		float tt = Time.realtimeSinceStartup;
		if (tester.isDone == false)
		{
			Debug.LogError("ping failed");
			GuiManager gui = (GuiManager)FindObjectOfType(typeof(GuiManager));
			tester.DestroyPing();
		}
		else
		{
			string gameDifficulty = PlayerPrefsWrapper.GetString("gameDifficulty", string.Empty);
			if (gameDifficulty == "Hard")
			{
				// Harder settings mean less time: Hard 300, Medium 600, Easy 900. Any other value
				// leaves gameTime unchanged.
				PlayerPrefsWrapper.SetInt("gameTime", 300);
				PlayerPrefsWrapper.Save();
			}
			else if (gameDifficulty == "Medium")
			{
				PlayerPrefsWrapper.SetInt("gameTime", 600);
				PlayerPrefsWrapper.Save();
			}
			else if (gameDifficulty == "Easy")
			{
				PlayerPrefsWrapper.SetInt("gameTime", 900);
				PlayerPrefsWrapper.Save();
			}

			// Passes the names of the success and failure handlers defined below on this
			// GameObject.
			ButtonMultiplayerCreate.Create(gameObject, "createMultiplayerSucceed", "createMultiplayerFailed");
		}
	}

	void createMultiplayerSucceed()
	{
		Debug.LogError("Is this used?");
	}

	void createMultiplayerFailed()
	{
	}

	private void OnSelectItem()
	{
	}
	private void OnUnSelectItem()
	{
	}

	/// <summary>
	/// Hides the ping loading indicator so it isn't left showing if this object goes away while
	/// pingAndGo is waiting.
	/// </summary>
	void OnDestroy()
	{
		Manager m = FindObjectOfType(typeof(Manager)) as Manager;
		if (m)
		{
			m.HideLoading("ping master server");
		}
	}
}
