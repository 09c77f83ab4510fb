/*
 * Holds an inspector-assigned list of ModeButton references and has no behaviour of its own.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelectModeGUI : MonoBehaviour
{
	public List<ModeButton> Moodes;
	void Start()
	{
	}

	void Update()
	{
	}
}
