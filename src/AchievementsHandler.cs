// The game's achievements: unlocking one is kept in the prefs, so it is reported once per install.
using UnityEngine;

public static class AchievementsHandler
{
	public enum Achievements
	{
		FirstOnlineGoal, Rampage, BeastMode, LoneRanger, WarmingUp, KingOfTheField, Champion, Veteran, DayWalker, NightWalker,
		ArtisticStreak, GoTurbo, FlyingMarvel, Hattrick, FlyingSave, Doughnut, AirTime, WallRun, Wheelie, SideWheel, BlownTire,
		BulbBurstSingle, SnowManBursted, HatsOff, TigerHits, RecordVideo, FalconSitsOnCarHood, NitroHungry, RocketRage, WheelDeal
	}

	public static void Unlock(Achievements achievement)
	{
		string key = "achievement_" + achievement;
		if (PlayerPrefs.GetInt(key, 0) == 1)
			return;
		PlayerPrefs.SetInt(key, 1);
		Debug.Log("Achievement unlocked: " + achievement);
	}
}
