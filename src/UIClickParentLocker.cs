/*
 * Static click gate: executeClick returns true for any child, and clearClick does nothing.
 */
using UnityEngine;

public class UIClickParentLocker : MonoBehaviour 
{
	string lastClickedName = string.Empty;
	
	public static bool executeClick(Component child)
    {
		return true;
	}

	public static void clearClick(Component child)
	{
	}
}
