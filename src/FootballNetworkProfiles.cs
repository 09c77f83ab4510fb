// Fixed network view ids for balls created without Photon; green is the free-mode ball, like the solo modes' view id 2.
public enum FootballNetworkProfiles
{
	green = 2,
}
