public enum CarType
{
	DriveType_Rear,
	DriveType_Front,
	DriveType_4WD
}
