/*
 * Keeps a column of player entries in step with PhotonNetwork.playerList. DoFill clears the
 * children once. Then, every two seconds, it reuses the existing PhotonUpdatePlayerIcon children
 * for the current players, instantiates playerPref for any extra players, fills each entry with
 * its player's data and destroys the entries left over. OnEnable and OnDisable start and stop the
 * coroutine by name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

	public class PhotonNetworkPlayersFiller : MonoBehaviour
	{
		public GameObject playerPref;
		public float cellHeight;
		public RoomInfo room;
		
		void Start()
		{
		}

		void OnEnable()
		{
			Debug.Log("start NetworkPlayersFiller");
			StartCoroutine("DoFill");
		}

		void OnDisable()
		{
			Debug.Log("stop NetworkPlayersFiller");
			StopCoroutine("DoFill");
		}



		IEnumerator DoFill()
		{
			utiles.ClearChildren(transform);
			while (true)
			{

				// The existing entries form the reuse pool, taken from the front in child order.
				List<PhotonUpdatePlayerIcon> playerIcons = new List<PhotonUpdatePlayerIcon>();

				playerIcons.AddRange(gameObject.GetComponentsInChildren<PhotonUpdatePlayerIcon>());

				if (PhotonNetwork.playerList == null)
				{
					// It waits one frame and then continues with the same pass.
					yield return new WaitForEndOfFrame();
				}

				bool serverStarted = false;

				if (!serverStarted)
				{
					
					int recordsCount = 0;
					foreach (PhotonPlayer pInfo in PhotonNetwork.playerList)
					{
						if (pInfo == null) continue;
						recordsCount++;
						Vector3 pos = transform.position;
						Vector3 scale = playerPref.transform.localScale;
						// Row n sits n - 1 cellHeights below this transform; with cellHeight 30,
						// the third player is 60 units down.
						pos.y = pos.y - (recordsCount - 1) * cellHeight;
						GameObject label = null;

						if (playerIcons.Count > 0)
						{
							label = playerIcons[0].gameObject;
							playerIcons.RemoveAt(0);
							label.transform.position = pos;
						}
						else
						{
							label = (GameObject)GameObject.Instantiate(playerPref, pos, Quaternion.identity);
						}

						PhotonPlayerInformation playerInfo = label.GetComponent<PhotonPlayerInformation>();
						
						PhotonUpdatePlayerIcon playerIcon = label.GetComponent<PhotonUpdatePlayerIcon>();

						playerInfo.Set(pInfo);
						
						playerIcon.Fix();
						
						// Only new entries have no parent yet. They are attached here and reset to
						// the local origin with a zero height scale.
						if (label.transform.parent == null)
						{
							label.transform.parent = transform;

							scale.y = 0;
							label.transform.localScale = scale;
							label.transform.localPosition = Vector3.zero;
						}
						UIPanel panel = label.GetComponent<UIPanel>();
						
						if (panel)
						{
							GameObject.Destroy(panel);
						}
						
						playerIcon.targetScale = scale;

						UIDragCamera uiDragCamera = label.GetComponent<UIDragCamera>();

						if (uiDragCamera)
						{
							Destroy(uiDragCamera);
						}
					}
					// Entries beyond the current player count are destroyed immediately, so the
					// column shrinks when players leave.
					while (playerIcons.Count > 0)
					{
						GameObject.DestroyImmediate(playerIcons[0].gameObject, true);
						playerIcons.RemoveAt(0);
					}
				}
				else
				{
					GuiManager.ShowServerStarted();
				}
				yield return new WaitForEndOfFrame();

				yield return new WaitForSeconds(2f);
			}
		}
		
		
		void OnDestroy()
		{
		}
	}
