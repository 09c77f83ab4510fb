/*
 * Refreshes the player's daily XP streak and then fetches pending rewards from the server, which
 * it shows in a claim dialog. The flow is one coroutine, getMyRewards, which makes two form POSTs
 * in sequence. The first stores the streak counters and refreshes the meter. The second trims cars
 * the player already owns, groups the rewards and hands them to ShowClaim. Start runs it silently,
 * CheckMyRewards restarts it as a user action, and requestVideoClaim waits for a data upload
 * first. checkRewardsButton is hidden whenever there is nothing to claim or a check is in
 * progress.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RewardsChecker : MonoBehaviour {

	public UIGridSelected carsGrid;
	public ToggleUnlockButton unlockToggleButton;
	public GameObject checkRewardsButton;

	/// <summary>
	/// Shape of one reward as deserialized by JsonMapper, so field names must match the JSON keys
	/// of the reward reply.
	/// </summary>
	public class Reward {
		public string Type;
		public List<string> Rewards = new List<string>();
		public List<int> AllCompetitionID = new List<int>();
		public int ID;
		public string Name;
		public string Message;
		public int NumberOfWinners;
		public string Start;
		public string End;
		public string Now;
		public string ImageURL;
		public string ImageURL2;
		public string CompetitionURL;
		public string Error;
	}

	/// <summary>
	/// One entry in the claim dialog; for consumable club rewards, count accumulates the quantity
	/// parsed from each merged identifier.
	/// </summary>
	public class MergedReward {
		public string type;
		public int count;
		public List<Reward> Merged = new List<Reward>();

		/// <summary>
		/// Returns the IDs in the same order as Merged, or null rather than an empty array when
		/// nothing is merged.
		/// </summary>
		public int[] GetIdsArray()
		{
			if(Merged.Count == 0) return null;

			int[] arr = new int[Merged.Count];

			for(int i = 0 ; i < Merged.Count ; ++i)
				arr[i] = Merged[i].ID;

			return arr;
		}

		/// <summary>
		/// Takes only the first identifier of each merged reward, so every merged reward needs at
		/// least one entry in Rewards or indexing throws.
		/// </summary>
		public string[] GetProducts()
		{
			if(Merged.Count == 0)
				return null;

			string[] arr = new string[Merged.Count];

			for(int i = 0 ; i < Merged.Count ; ++i)
				arr[i] = Merged[i].Rewards[0];

			return arr;
		}
	}

	public class RewardsReplay {
		public List<Reward> WinRewards;
		public string Error;
	}

	/// <summary>
	/// Assigned in Start, so with several instances the last one started is the one referenced.
	/// </summary>
	public static RewardsChecker instance;

	bool gettingRewards = false;

	void Start() {
		instance = this;

		StartCoroutine("getMyRewards", false);
	}

	/// <summary>
	/// Polls once a second until the upload finishes, then yields the nested fetch so a caller
	/// waiting on this coroutine resumes only after rewards are shown.
	/// </summary>
	public IEnumerator requestVideoClaim() {
		GameData.Upload(null, null);

		while (GameData.Current.Uploading)
			yield return new WaitForSeconds(1);
		
		yield return StartCoroutine("getMyRewards", false);
	}

	/// <summary>
	/// A failure in the daily XP request is only logged and the reward request still runs; only a
	/// failed reward request with clickedByUser true shows the failure dialog.
	/// </summary>
	public IEnumerator getMyRewards(bool clickedByUser) {
		WWWForm form = new WWWForm();
		form.AddField("userID", ConfigFile.UserId);
		form.AddField("accessToken", ConfigFile.UserToken);
		form.AddField("bundle", GameConfig.bundleIdentifier);
		WWW www = new WWW(ConfigFile.SERVER_URL+"get_daily_xp.jsp", form);
		yield return www;
		
		if (string.IsNullOrEmpty(www.error)) {
			// try to deserialize
			try {
				DailyXpReply dailyXp = JsonMapper.ToObject<DailyXpReply>(www.text);

				if (string.IsNullOrEmpty(dailyXp.Error)) {
					// Streak values are persisted locally first, and then the meter, if one
					// exists, is refreshed.
					PlayerPrefsWrapper.SetInt("RewardDays", dailyXp.RewardDays);
					PlayerPrefsWrapper.SetInt("ConsecutiveDays", dailyXp.ConsecutiveDays);

					if (RewardMeter.instance != null)
						RewardMeter.instance.Refresh();
				}
			} catch (Exception e) {
				Debug.LogException(e);
			}

		} else {
			Debug.LogError(www.error);
		}

		yield return new WaitForSeconds(2);

		form = new WWWForm();
		form.AddField("userID", ConfigFile.UserId);
		form.AddField("accessToken", ConfigFile.UserToken);
		form.AddField("bundleVersion", GameConfig.bundleVersion);
		form.AddField("bundleVersionCode", GameConfig.androidBundleVersionCode);
		form.AddField("bundle", GameConfig.bundleIdentifier);
		www = new WWW(ConfigFile.InAppVerificationServer+"get_rewards.jsp", form);
		yield return www;

		if (www != null) {
			if (!string.IsNullOrEmpty(www.error)) {
				Debug.LogError(www.error);
				if (clickedByUser)
				{
					GuiManager.ShowFailedToGetRewards(this.gameObject);
				}
				yield break;
			}
		}
		
		// try to deserialize
		try
		{
			string text = www.text;
			 
			RewardsReplay replay = JsonMapper.ToObject<RewardsReplay>(text);
				
			// An empty Error means success; a success with no rewards hides the check button.
			if (string.IsNullOrEmpty(replay.Error)) {
				if (replay == null || replay.WinRewards == null || replay.WinRewards.Count == 0) {
					Debug.LogError("No claim ");
					checkRewardsButton.SetActive(false);
	            } else {

					// Only the first reward's list is trimmed, from the front, stopping at the
					// first car not yet unlocked: ["carA","carB"] with carA unlocked becomes
					// ["carB"], while an owned car after an unowned one stays.
					while (replay.WinRewards[0].Rewards.Count > 0) {
						string rewardId = replay.WinRewards[0].Rewards[0];
						bool iHaveIt = IHaveCar(rewardId);

						if (iHaveIt) {
							replay.WinRewards[0].Rewards.RemoveAt(0);
						} else {
							break;
						}
					}

					if (replay.WinRewards != null && replay.WinRewards.Count > 0) {
						ShowClaim(GroupRewards(replay.WinRewards), unlockToggleButton, carsGrid);
					}

				}
			}
			else 
			{
				Debug.LogError("RewardsReplay error "+replay.Error);
			}
		} 
		catch (Exception e)
		{
			Debug.LogException(e);
		}
	}

	/// <summary>
	/// Single-identifier club rewards whose identifier contains the nos, smoke or effect token fold
	/// into one entry per kind. Every other reward gets its own entry, and entries keep the order
	/// in which their kind first appears.
	/// </summary>
	private List<MergedReward> GroupRewards(List<Reward> rewardsBeforeMerge) {
		List<MergedReward> rewardsMerged = new List<RewardsChecker.MergedReward>();

		for (int i = 0; i < rewardsBeforeMerge.Count; ++i) {
			Reward reward = rewardsBeforeMerge[i];
			MergedReward mergedReward = new MergedReward();

			if (reward.Type.Equals("ClubOwn") || reward.Type.Equals("ClubMemberXP") ||
			    reward.Type.Equals("ClubMemberDaily") || reward.Type.Equals("ClubEvent")) {
				if (reward.Rewards.Count == 1) {
					// For one specific bundle identifier the three consumable tokens carry a dws_
					// prefix.
					string nos_str = "nos";
					if (GameConfig.bundleIdentifier == "com.norvotor.driftwars")
						nos_str = "dws_nos";

					string smoke_str = "smoke";
					if (GameConfig.bundleIdentifier == "com.norvotor.driftwars")
						smoke_str = "dws_smoke";

					string effect_str = "effect";
					if (GameConfig.bundleIdentifier == "com.norvotor.driftwars")
						effect_str = "dws_effect";

					// this dark magic is to make sure the _ is not splitted!
					string rewardIdentifierMerger = reward.Rewards[0].Replace("DWS_", "|||");

					// Example: "DWS_NOS_3" becomes "|||NOS_3", splits into ["|||NOS","3"], and the
					// first part is restored to "DWS_NOS", so strsplit[1] is the quantity 3.
					string[] strsplit = rewardIdentifierMerger.Split('_');
					if (strsplit != null && strsplit.Length > 0)
						strsplit[0] = strsplit[0].Replace("|||", "DWS_");

					// Tokens are tested in the order nos, smoke, effect, so an identifier
					// containing several is grouped under the first that matches.
					if (reward.Rewards[0].ToLower().Contains(nos_str)) {
						MergedReward mrCar = rewardsMerged.Find(x => x.type == nos_str);

						if (mrCar != null) {
							mrCar.Merged.Add(reward);
							mrCar.count += int.Parse(strsplit[1]);
						} else {
							mergedReward.type = nos_str;
							mergedReward.Merged.Add(reward);
							rewardsMerged.Add(mergedReward);

							mergedReward.count += int.Parse(strsplit[1]);
						}
					} else if (reward.Rewards[0].ToLower().Contains(smoke_str)) {
						MergedReward mrCar = rewardsMerged.Find(x => x.type == smoke_str);

						if (mrCar != null) {
							mrCar.Merged.Add(reward);
							mrCar.count += int.Parse(strsplit[1]);
						} else {
							mergedReward.type = smoke_str;
							mergedReward.Merged.Add(reward);
							rewardsMerged.Add(mergedReward);

							mergedReward.count += int.Parse(strsplit[1]);
						}
					} else if (reward.Rewards[0].ToLower().Contains(effect_str)) {
						MergedReward mrCar = rewardsMerged.Find(x => x.type == effect_str);

						if (mrCar != null) {
							mrCar.Merged.Add(reward);
							mrCar.count += int.Parse(strsplit[1]);
						} else {
							mergedReward.type = effect_str;
							mergedReward.Merged.Add(reward);
							rewardsMerged.Add(mergedReward);

							mergedReward.count += int.Parse(strsplit[1]);
						}
					} else {
						// A club reward of some other kind is kept as its own entry, typed by its
						// reward Type.
						mergedReward.type = reward.Type;
						mergedReward.Merged.Add(reward);
						rewardsMerged.Add(mergedReward);
					}

					continue;
				}
			}

			mergedReward.type = reward.Type;
			mergedReward.Merged.Add(reward);
			rewardsMerged.Add(mergedReward);
		}

		return rewardsMerged;
	}

	/// <summary>
	/// Compares against the CarInformations loaded in the scene, ignoring case. A car counts as
	/// owned only when its saved locked status is exactly "false". Both a missing preference
	/// (default "true") and a car absent from the scene give false.
	/// </summary>
	private bool IHaveCar(string carId) {
		CarInformations[] cars = FindObjectsOfType<CarInformations>();

		for(int i = 0 ; i < cars.Length ; ++i) {
			if (cars[i].carID.ToLower() == carId.ToLower()) {
				return PlayerPrefsWrapper.GetString(cars[i].carName + "_locked_status", "true") == "false";
			}
		}

		return false;
	}

	/// <summary>
	/// With nothing to show, it hides the button of whatever checker is found. Otherwise it wires
	/// the grid and toggle into the dialog before Initialize. The banner is chosen from the Type of
	/// the first entry's first reward, and an unmatched type leaves the texture unchanged.
	/// </summary>
	public static void ShowClaim(List<MergedReward> rewards, ToggleUnlockButton toggle, UIGridSelected carsGrid) {
		if (rewards == null || rewards.Count == 0) {
			RewardsChecker checker = FindObjectOfType<RewardsChecker>();

			if (checker != null)
				checker.checkRewardsButton.SetActive(false);

			return;
		}
		
		RewardClaimGui claimGui = GuiManager.ShowRewardClaim(rewards);
		
		claimGui.carsGrid = carsGrid;
		claimGui.unlockToggleButton = toggle;
		claimGui.Initialize();
		
		if (rewards[0].Merged[0].Type.Equals("Daily")) {
			claimGui.CompetitionImage.material.mainTexture = Resources.Load<Texture2D>("theme1/HD/earn_car");
		} else if (rewards[0].Merged[0].Type.Equals("Weekly")) {
			claimGui.CompetitionImage.material.mainTexture = Resources.Load<Texture2D>("theme1/HD/earn_Smoke");
		} else if (rewards[0].Merged[0].Type.Equals("AdWatch")) {
			claimGui.CompetitionImage.material.mainTexture = Resources.Load<Texture2D>("theme1/HD/earn_nos");
		} else if (rewards[0].Merged[0].Type.Equals("Score")) {
			claimGui.CompetitionImage.material.mainTexture = Resources.Load<Texture2D>("theme1/HD/loadingcomp1");
		} else if (rewards[0].Merged[0].Type.Equals("ClubOwn") || rewards[0].Merged[0].Type.Equals("ClubMemberXP") ||
		           rewards[0].Merged[0].Type.Equals("ClubMemberDaily") || rewards[0].Merged[0].Type.Equals("ClubEvent")) {
			claimGui.CompetitionImage.material.mainTexture = Resources.Load<Texture2D>("theme1/HD/club_reward");
		}
	}

	/// <summary>
	/// Stopping by name works here because every getMyRewards run is started by name, so a manual
	/// check cancels a running one instead of running twice.
	/// </summary>
	void CheckMyRewards() {
		checkRewardsButton.SetActive(false);

		StopCoroutine("getMyRewards");

		StartCoroutine("getMyRewards", true);
	}

	/// <summary>
	/// Brings the check button back after it was hidden by a manual check.
	/// </summary>
	void OnOK() {
		checkRewardsButton.SetActive(true);
	}
}
