// Tells its object OnLayoutChanged(aspect) whenever the screen's height to width ratio changes (portrait or landscape).
using UnityEngine;

public class UILayout : MonoBehaviour
{
	float aspect = -1f;

	void Update()
	{
		if (Screen.width <= 0) return;
		float a = (float)Screen.height / Screen.width;
		if (Mathf.Approximately(a, aspect)) return;
		aspect = a;
		SendMessage("OnLayoutChanged", a, SendMessageOptions.DontRequireReceiver);
	}
}
