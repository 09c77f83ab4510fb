/*
 * Create loads the "PhotonMultiplayerGui" prefab from Resources, instantiates it and calls
 * findAllRooms on the new copy's component.
 */
using UnityEngine;


	public class PhotonMultiplayerGui :MonoBehaviour
	{
		
		void Start()
		{
			
		}
		
		public static void Create()
		{
			GameObject obj = (GameObject)Resources.Load("PhotonMultiplayerGui", typeof(GameObject) );
			GameObject i = (GameObject)Instantiate(obj);
			PhotonMultiplayerGui selfobj = i.GetComponent<PhotonMultiplayerGui>();
			selfobj.findAllRooms();
		}
		
		
		
		
		void findAllRooms()
		{
		}	 		
	}
