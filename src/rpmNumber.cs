/*
 * Copies sprite names onto child sprites named digit1 to digit4 to show a number up to 9999. The
 * source children are indexed by digit value, so the source needs children 0 through 9.
 */
using UnityEngine;

public class rpmNumber : MonoBehaviour
{
	string[] temp;

	GameObject getObject(GameObject sourceObject, int speedVal, int id)
	{
		speedVal = Mathf.Clamp(speedVal, 0, 9999);

		// For 1234 the digits are d1=1, d2=2, d3=3 and d4=4. Id 4 returns the thousands digit and
		// id 1 the units digit.
		int d1 = speedVal/1000;
		
		if (id == 4)
		{
			return sourceObject.transform.GetChild(d1).gameObject;
		}

		int d2 = (speedVal-d1*1000)/100;

		if (id == 3)
		{
			return sourceObject.transform.GetChild(d2).gameObject;
		}
		
		int d3 = (speedVal-d1*1000-d2*100)/10;

		if (id == 2)
		{
			return sourceObject.transform.GetChild(d3).gameObject;
		}
		
		int d4 = (speedVal-d1*1000-d2*100-d3*10);
		return sourceObject.transform.GetChild(d4).gameObject;
	}
		
	public void setNumberSpeed(int speedVal, GameObject sourceObject)
	{
		// The name list is rebuilt on every call. digit1 shows units and digit4 shows thousands.
		temp = new string[5];
		for (int i = 1; i < 5; i++)
		{
			temp[i - 1] = "digit" + i;
		}

		for (int i = 1; i < 5; i++)
		{
			Transform childDigit = this.transform.FindChild(temp[i - 1]);
			// A missing or non-sprite digit is logged and skipped, and the other digits still
			// update.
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
			childSprite.spriteName = targetSprite.spriteName;
		}		
	}
	
}
