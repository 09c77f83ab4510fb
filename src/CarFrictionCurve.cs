/// <summary>
/// The grip factor of one wheel friction direction, serializable so it is saved with CarControl.
/// </summary>
[System.Serializable]
public class CarFrictionCurve
{
	public float grip = 1f;
}
