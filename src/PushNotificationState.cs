// Which push notifications the player wants; the number is what InboxManager stores and sends.
public enum PushNotificationState
{
	All = 0,
	FriendsOnly = 1,
	None = 2,
}
