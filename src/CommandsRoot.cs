// Holds the clones of the commands on the Manager's stack; it lives across scene loads, as the stack does.
using UnityEngine;

public class CommandsRoot : MonoBehaviour
{
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
}
