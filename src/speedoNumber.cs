/*
 * Shows a number from 0 to 999 by copying sprite names onto children digit1 to digit3. Each digit
 * is taken from the source child whose index equals the digit's value.
 */
using UnityEngine;

public class speedoNumber : MonoBehaviour
{
	string[] temp;

	GameObject getObject(GameObject sourceObject, int speedVal, int id)
	{
		speedVal = Mathf.Clamp(speedVal, 0, 999);

		// For 357 the digits are 3, 5 and 7. Id 3 returns the hundreds digit, id 2 the tens and id
		// 1 the units.
		int hundreds = speedVal/100;
		
		if (id == 3)
		{
			return sourceObject.transform.GetChild(hundreds).gameObject;
		}

		int decimals = (speedVal-hundreds*100)/10;

		if (id == 2)
		{
			return sourceObject.transform.GetChild(decimals).gameObject;
		}
		
		int units = (speedVal-hundreds*100-decimals*10);
		return sourceObject.transform.GetChild(units).gameObject;
	}
		
	public void setNumberSpeed(int speedVal, GameObject sourceObject)
	{
		// The name list is built once and reused on later calls.
		if (temp == null || temp.Length < 4)
		{
			temp = new string[4];

			for (int i = 1; i < 4; i++)
			{
				temp[i - 1] = "digit" + i;
			}
		}

		for (int i = 1; i < 4; i++)
		{
			Transform childDigit = this.transform.FindChild(temp[i - 1]);
			if (childDigit == null)
			{
				Debug.Log("digit not exist type : " + temp[i - 1]);
				continue;
			}

			UISprite childSprite = childDigit.GetComponent<UISprite>();
			if (childSprite == null)
			{
				Debug.Log("wrong digit type : " + childDigit);
				continue;
			}

			GameObject targetObject = getObject(sourceObject, speedVal, i);
			UISprite targetSprite = targetObject.GetComponent<UISprite>();
			// A source child without a UISprite leaves that digit's sprite unchanged.
			if (targetSprite != null) {
				childSprite.spriteName = targetSprite.spriteName;
			}
		}		
	}
	
}
