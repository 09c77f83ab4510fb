/*
 * Only logs a message when ShowMoreGames is called.
 */
using UnityEngine;

public class MoreGames : MonoBehaviour {

	public void ShowMoreGames()  {
        Debug.Log("Show More Games..");
	}
}
