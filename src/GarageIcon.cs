/*
 * Switches the GUI to the "Garages" screen when this object is clicked.
 */
using UnityEngine;

public class GarageIcon : MonoBehaviour 
{
	public GameObject garagesPrefab;
	private GameObject garages;

	void OnClick()
	{
        GuiManager.SetGui("Garages");
	}
}
