// Stand-in for Amplify Motion's AmplifyMotionEffectBase: keeps the objects registered for motion blur, blurs nothing.
using System.Collections.Generic;
using UnityEngine;

public class AmplifyMotionEffectBase : MonoBehaviour
{
	public static readonly List<GameObject> registered = new List<GameObject>();

	public static void TryRegister(GameObject gameObj, bool autoReg, bool includeChildren)
	{
		if (gameObj != null && !registered.Contains(gameObj)) registered.Add(gameObj);
	}
}
