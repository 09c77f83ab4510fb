/// <summary>
/// A car's drive type, rear-wheel or four-wheel, as set on CarControl.
/// </summary>
public enum CarType
{
	DriveType_Rear,
	DriveType_4WD
}
