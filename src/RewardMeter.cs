using UnityEngine;

// Daily login meter: how far the player is towards the next daily reward, from the days the server counted.
public class RewardMeter : MonoBehaviour
{
	public static RewardMeter instance;
	public progressBarGUI bar;
	public UILabel daysLabel;
	public int daysPerReward = 7;

	void Awake() { instance = this; }
	void OnDestroy() { if (instance == this) instance = null; }
	void Start() { Refresh(); }

	public void Refresh()
	{
		int days = Mathf.Clamp(PlayerPrefsWrapper.GetInt("RewardDays", 0), 0, daysPerReward);
		if (bar != null) bar.progress = days * 100 / Mathf.Max(1, daysPerReward);
		if (daysLabel != null) daysLabel.text = days + "/" + daysPerReward;
	}
}
