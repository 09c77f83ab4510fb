/*
 * Shows one support chat message bubble. It picks a left-to-right or right-to-left set of widgets
 * depending on whether the text is Arabic. setSupportMessage fills the text, elapsed-time label
 * and in/out bubble, then stretches the background to the measured line count. Update keeps the
 * time label current and collapses the icon to zero height while no message is set. Awake captures
 * the design-time scales and position; setSupportMessage may call it early, and the inited flag
 * makes it run once.
 */
using UnityEngine;

public class SupportChatIcon : MonoBehaviour
{
	[System.Serializable]
	public class LangeGuiItems
	{
		public GameObject messageOut;
		public GameObject messageIn;
		public UILabel messageText;
		public UILabelDynamic messageTime;


		public void SetActive(bool active)
		{
			messageOut.SetActive(active);
			messageIn.SetActive(active);
			messageText.gameObject.SetActive(active);
			messageTime.gameObject.SetActive(active);
		}
	}
	public LangeGuiItems LeftToRight = new LangeGuiItems();
	public LangeGuiItems RightToLeft = new LangeGuiItems();
	private LangeGuiItems currect;
	/// <summary>
	/// Setting it shows only the matching widget set and hides the other. The first read defaults
	/// to LeftToRight.
	/// </summary>
	LangeGuiItems Currect { 
		get
		{
			if (currect == null) Currect = LeftToRight;
			return currect;
		} 
		set
		{
			if (currect == value) return;
			LeftToRight.SetActive(LeftToRight == value);
			RightToLeft.SetActive(RightToLeft == value);
			currect = value;
		}
	}
	public GameObject backImage;
	public float backborder = 0.01f;
	public float linesCount = 1;

	Vector3 targetScale;
	Vector3 imageScale;
	Vector3 targetPosition;

	SupportChatView.SupportMessage currentSupportmessage;

	bool inited;
	void Awake()
	{
		// Initing Items
		if (inited) return;
		inited = true;
		targetScale = transform.localScale;
		imageScale = backImage.transform.localScale;
		targetPosition = transform.localPosition;

		// Starts collapsed to zero height; setSupportMessage restores targetScale.
		transform.localScale = new Vector3(transform.localScale.x, 0, transform.localScale.z);
		Currect = LeftToRight;
	}

	void Start()
	{
	}

	/// <summary>
	/// Formats the seconds elapsed since a server timestamp as one unit, largest first, using
	/// 30-day months and 360-day years. The division is on longs before the float conversion, so d
	/// is already whole. For example, 7300 s gives 7300 / 3600 = 2, so "2 h". Zero or negative
	/// elapsed time gives "0 seconds".
	/// </summary>
	string time_elapsed_string(long seconds)
	{
		long etime = NetworkLobby.ServerTimeSeconds - seconds;
		if (etime < 1L)
		{
			return "0 seconds";
		}
		long[] times = new long[]{ 31104000L, 2592000L, 86400L, 3600L, 60L, 1L };
		string[] names = new string[]{ "Y", "M", "D", "h", "m", "s" };
		for (int i = 0; i < times.Length; i++)
		{
			float d = etime / times[i];
			if (d >= 1.0f)
			{
				int r = Mathf.RoundToInt(d);
				return r + " " + names[i];
			}
		}

		return " not sure ";
	}

	public void setSupportMessage(SupportChatView.SupportMessage Supportmessage, int index, bool newMessage = false)
	{
		// If not started .. Start first
		if (!inited) Awake();

		currentSupportmessage = Supportmessage;
		if (Supportmessage != null)
		{

			//checking Language
			if (utiles.IsArabic(Supportmessage.Message))
			{
				Currect = RightToLeft;
				Currect.messageText.mFixArabic = true;

			}
			else
			{
				Currect = LeftToRight;
			}
			// Measure height
			Currect.messageText.text = "W";
			float singleLineText = Currect.messageText.relativeSize.y;
			Currect.messageText.text = Supportmessage.Message.Replace("\r", "\n");
			linesCount = Currect.messageText.relativeSize.y / singleLineText;

			// SetTime

			Currect.messageTime.TextKey = time_elapsed_string(Supportmessage.TimeInSeconds);

			// A message without an admin name is shown as outgoing; one with an admin name is
			// shown as incoming.
			Currect.messageOut.SetActive(string.IsNullOrEmpty(Supportmessage.AdminName));
			Currect.messageIn.SetActive(!Currect.messageOut.activeSelf);


			if (newMessage)
			{
				// Clean icon up if neeeded
				transform.localScale = new Vector3(transform.localScale.x, 0, transform.localScale.z);
			}

			// Scale Up
			transform.localScale = targetScale;

			// Resize back
			Vector3 v = imageScale;
			// Counts the border once and scales the rest by the line count. For example, y 0.11,
			// border 0.01 and 3 lines give 0.1 * 3 + 0.01 = 0.31.
			v.y = (imageScale.y - backborder) * linesCount + backborder;
			backImage.transform.localScale = v;
			backImage.GetComponent<UIWidget>().MarkAsChanged();

		}

		// Runs Update at once, so the time label, or the collapse when the message is null, takes
		// effect without waiting a frame.
		Update();
	}

	private void OnSelectItem()
	{
	}
	private void OnUnSelectItem()
	{
	}

	void Update()
	{
		if (currentSupportmessage == null)
		{
			transform.localScale = new Vector3(transform.localScale.x, 0, transform.localScale.z);
		}
		else
		{
			Currect.messageTime.TextKey = time_elapsed_string(currentSupportmessage.TimeInSeconds);
		}
	}
}
