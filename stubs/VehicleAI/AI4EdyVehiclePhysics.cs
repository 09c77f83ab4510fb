// Stand-in for the "AI for Edy's Vehicle Physics" asset (AI4EdyVehiclePhysics and its ProRacingAI): holds the race progress, drives nothing.
using UnityEngine;

public class ProRacingAI
{
	public class InputParameters
	{
	}

	public int lapNumber;
	public float trackPercentage;
}

public class AI4EdyVehiclePhysics : MonoBehaviour
{
	readonly ProRacingAI ai = new ProRacingAI();

	public ProRacingAI GetAI() { return ai; }
}
