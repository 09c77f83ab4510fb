// The server's answer to get_daily_xp.jsp: days towards the next daily reward and the current login streak.
public class DailyXpReply
{
	public int RewardDays;
	public int ConsecutiveDays;
	public string Error;
}
