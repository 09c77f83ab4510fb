/*
 * Loads the list of reward cars from the server when the popup starts and shows them on a fixed
 * set of car buttons. On Awake all buttons are hidden. The LoadCars coroutine posts the user's
 * credentials and build info, then parses the JSON reply and strips the "DWS_" prefix from each
 * id. It fills one button per reward and leaves the unused buttons hidden. When there are only one
 * or two rewards, it slides the buttons right to center them. OnOk destroys the popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GetMonthlyReturnCars : MonoBehaviour
{	
	public class DailyRewardsReturn
	{
		public List<string> Rewards;
		public string Error;
	}
	
	private RewardsChecker rewardsChecker;
	public List<RewardsChecker.Reward> Rewards = new List<RewardsChecker.Reward>();
	public List<CarButton1> cars = new List<CarButton1>();
	
	public Color grayColor = new Color(1f, 1f, 1f, 0.4f);
	
	/// <summary>
	/// Buttons stay hidden until the server reply decides which ones are used.
	/// </summary>
	void Awake()
	{
		for (int i = 0; i < cars.Count; i ++) {
			cars [i].gameObject.SetActive (false);
		}
	}
	
	void Start()
	{
		StartCoroutine("LoadCars");
	}
	
	IEnumerator LoadCars()
	{
		WWWForm form = new WWWForm();
		form.AddField("userID", ConfigFile.UserId);
		form.AddField("accessToken", ConfigFile.UserToken); 
		form.AddField("bundleVersion", GameConfig.bundleVersion);
		form.AddField("bundleVersionCode", GameConfig.androidBundleVersionCode);
		form.AddField("bundle", GameConfig.bundleIdentifier);
		WWW www = new WWW(ConfigFile.InAppVerificationServer+"get_daily_rewards.jsp", form);
		yield return www;
		if (www != null && !string.IsNullOrEmpty(www.error))
			Debug.LogError(www.error);

		// Only the first line of the response is parsed as JSON.
		string[] lines = www.text.Split('\n');
		DailyRewardsReturn replayTemp = LitJson.JsonMapper.ToObject<DailyRewardsReturn>(lines[0]);
		if(replayTemp == null)
			Debug.LogError("empty replay");
		else if(!string.IsNullOrEmpty(replayTemp.Error))
			Debug.LogError(replayTemp.Error);
		else
		{
			// Replace removes every occurrence of the prefix, not only a leading one.
			for(int i = 0; i < replayTemp.Rewards.Count; ++i)
				replayTemp.Rewards[i] =  replayTemp.Rewards[i].Replace("DWS_", string.Empty);

			if(rewardsChecker == null)
				rewardsChecker = FindObjectOfType(typeof(RewardsChecker)) as RewardsChecker;
			// set all cars in the list
			for(int i = 0; i < cars.Count; ++i)
			{
				// Slots beyond the reward count stay hidden, and rewards beyond the slot count are
				// dropped.
				if(i >= replayTemp.Rewards.Count)
				{
					cars[i].gameObject.SetActive(false);
					continue;
				}
				CarButton1 _carButton = cars[i].GetComponent<CarButton1>();
				_carButton.grid = rewardsChecker.carsGrid;
				_carButton.SetCar(replayTemp.Rewards[i]);
				// show them
				_carButton.gameObject.SetActive(true);
			}
			
			// reallocate cars if you have only one or two cars in the list
			if(replayTemp.Rewards.Count == 1)
			{
				// With one reward, slot 0 moves right by the full slot spacing. For example, slots
				// at x=0 and x=100 put the single car at x=100. This needs at least two slots in
				// cars.
				float shift = (cars[1].transform.localPosition - cars[0].transform.localPosition).magnitude;
				Vector3 p = cars[0].transform.localPosition;
				p.x += shift;
				cars[0].transform.localPosition = p;
			}
			else if(replayTemp.Rewards.Count == 2)
			{
				// With two rewards, both slots shift by half the spacing. For example, x=0 and
				// x=100 become x=50 and x=150.
				float shift = (cars[1].transform.localPosition - cars[0].transform.localPosition).magnitude * 0.5f;
				Vector3 p = cars[0].transform.localPosition;
				p.x += shift;
				cars[0].transform.localPosition = p;
				p = cars[1].transform.localPosition;
				p.x += shift;
				cars[1].transform.localPosition = p;
			}
		}
	}
	
	/// <summary>
	/// Removes the whole popup object at once, not at the end of the frame.
	/// </summary>
	public void OnOk()
	{
		DestroyImmediate(gameObject);
	}
}
