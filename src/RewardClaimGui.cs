// The reward claim screen: shows the won rewards one at a time (name, message, amount). Claim marks the shown one claimed; a car reward also selects
// that car in the garage grid and claims it through the unlock button. After the last one the screen closes.
using System.Collections.Generic;
using UnityEngine;

public class RewardClaimGui : MonoBehaviour
{
	public List<RewardsChecker.MergedReward> Rewards = new List<RewardsChecker.MergedReward>();
	public int debugIndex;
	public UIGridSelected carsGrid;
	public ToggleUnlockButton unlockToggleButton;
	public UITexture CompetitionImage;
	public UILabel titleLabel;
	public UILabel messageLabel;
	public UILabel countLabel;
	int index;

	public void Initialize()
	{
		if (CompetitionImage != null && CompetitionImage.material == null)
			CompetitionImage.material = new Material(Shader.Find("Unlit/Transparent Colored"));
		index = 0;
		Show();
	}

	void Show()
	{
		if (Rewards == null || index >= Rewards.Count)
		{
			GuiManager.ClearGui();
			return;
		}
		RewardsChecker.MergedReward m = Rewards[index];
		RewardsChecker.Reward r = m.Merged.Count > 0 ? m.Merged[0] : null;
		if (titleLabel != null) titleLabel.text = r != null ? r.Name : m.type;
		if (messageLabel != null) messageLabel.text = r != null ? r.Message : "";
		if (countLabel != null) countLabel.text = m.count > 0 ? "x" + m.count : "";
	}

	void OnClaim()
	{
		if (Rewards == null || index >= Rewards.Count) return;
		RewardsChecker.MergedReward m = Rewards[index];
		foreach (RewardsChecker.Reward r in m.Merged) PlayerPrefsWrapper.SetInt("RewardClaimed_" + r.ID, 1);
		GameObject car = FindCar(m);
		if (car != null && unlockToggleButton != null)
		{
			carsGrid.ForceSelected(car);
			unlockToggleButton.SendMessage("OnSelectItem", car);
			unlockToggleButton.OnClaim();
		}
		index++;
		Show();
	}

	GameObject FindCar(RewardsChecker.MergedReward m)
	{
		string[] products = m.GetProducts();
		if (products == null || carsGrid == null) return null;
		if (carsGrid.SortedChilds.Count == 0) carsGrid.CalculatedSorted();
		foreach (string p in products)
			foreach (Transform t in carsGrid.SortedChilds)
			{
				CarInformations info = t != null ? t.GetComponent<CarInformations>() : null;
				if (info != null && info.carID != null && info.carID.ToLower() == p.ToLower()) return t.gameObject;
			}
		return null;
	}
}
