// Stand-in for the iTween animation library: tweens are iTween components; Stop removes them all without animating.
using UnityEngine;

public class iTween : MonoBehaviour
{
	public static void Stop()
	{
		foreach (iTween tween in FindObjectsOfType<iTween>()) Destroy(tween);
	}
}
