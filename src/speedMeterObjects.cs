/*
 * Serializable references that speedMeterGUI drives; it skips any that are unassigned.
 */
using UnityEngine;

[System.Serializable]
public class speedMeterObjects
{
	public progressBarGUI leftRPMBar;
	public progressBarGUI rightRPMBar;
	public speedoCounterGUI speedCounter;
	public rpmCounterGUI rpmCounter;
	public Transform rpmNeedle;
	public Transform speedNeedle;
}
