/*
 * Stores a checkbox as a "true" or "false" string in PlayerPrefsWrapper under checkKey and shows
 * the checkmark to match. Every update also sends functionName with the bool to target. OnEnable
 * and Start both reload the saved value. A click flips the value and SetValue sets it; both save
 * it as a lowercase string.
 */
using UnityEngine;

public class UICheckboxDynamic : MonoBehaviour
{
	public bool isChecked = false;
	public UITextureDynamic checkmark;
	public GameObject target;
	public string functionName;
	public string checkKey;
	public string defaultValue = "false";

	void OnEnable()
	{
		string check_value = PlayerPrefsWrapper.GetString(checkKey, defaultValue);
		if (check_value == "true")
		{
			isChecked = true;
		}
		updateCheckbox(isChecked);
	}



	void Start()
	{
		string check_value = PlayerPrefsWrapper.GetString(checkKey, defaultValue);
		if (check_value == "true")
		{
			isChecked = true;
		}
		updateCheckbox(isChecked);

	}

	public void updateCheckbox(bool flag)
	{

		// The checkmark is toggled only while its parent is active; target is messaged either way.
		if (checkmark != null && checkmark.transform.parent.gameObject.active)
		{
			checkmark.gameObject.SetActiveRecursively(flag);
		}
		target.SendMessage(functionName, flag, SendMessageOptions.DontRequireReceiver);
	}

	void OnClick()
	{
		isChecked = !isChecked;
		updateCheckbox(isChecked);
		PlayerPrefsWrapper.SetString(checkKey, isChecked.ToString().ToLower());
	}

	public void SetValue(bool val)
	{
		isChecked = val;
		updateCheckbox(isChecked);
		if (string.IsNullOrEmpty(checkKey) == false)
			PlayerPrefsWrapper.SetString(checkKey, isChecked.ToString().ToLower());
	}
}
