/*
 * Schedules a year of Android local notifications from a notifications asset loaded from
 * Resources. This runs only while the scheduledNotifications_initialized pref is still 0, and the
 * pref is set to 1 before the run starts. The coroutine loads the saved notification ids and
 * cancels each of them. It then schedules new notifications from the asset's week and day entries
 * and saves the new ids under PrefsKey. scheduledNotifications is the shared id list: Load
 * replaces it, ScheduleNotification appends to it, AndroidCancelAllNotifications empties it and
 * Save writes it.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Collections.Generic;
using System;
using Prime31;

public class LocalNotificationWrapper : MonoBehaviour
{

    /// <summary>
    /// Set in Awake, so it refers to the last instance to wake.
    /// </summary>
    public static LocalNotificationWrapper Instance = null;

    private string PrefsKey = "scheduledNotificationsV2";

    public List<string> scheduledNotifications;

    private LocalNotifications notifications;

    void Awake()
    {
        Instance = this;
    }

	void Start()
    {
		// Kept across scene loads so the scheduling coroutine and the event handler keep running
		// after scene changes.
		DontDestroyOnLoad( gameObject );

        notifications = Resources.Load("notifications", typeof(LocalNotifications)) as LocalNotifications;

        int scheduledNotifications_initialized = PlayerPrefs.GetInt("scheduledNotifications_initialized", 0);

        if (scheduledNotifications_initialized == 0)
        {
            // The flag is set before the coroutine runs, so quitting mid-scheduling does not cause
            // a retry on the next start.
            PlayerPrefs.SetInt("scheduledNotifications_initialized", 1);
            StartCoroutine(_Start());
        }
    }

    private IEnumerator _Start()
    {
        yield return new WaitForSeconds(3f);

        float t = Time.realtimeSinceStartup;
        ClearBadge();
        Debug.Log("LocalNotificationWrapper->_Start : t1 : " + (Time.realtimeSinceStartup - t).ToString("0.000"));

        t = Time.realtimeSinceStartup;
        Load();
        Debug.Log("LocalNotificationWrapper->_Start : t2 : " + (Time.realtimeSinceStartup - t).ToString("0.000"));

        t = Time.realtimeSinceStartup;
        // Cancelling must finish before scheduling starts, because it ends by replacing
        // scheduledNotifications with an empty list and would drop any ids added earlier.
        yield return StartCoroutine(AndroidCancelAllNotifications());
        Debug.Log("LocalNotificationWrapper->_Start : t3 : " + (Time.realtimeSinceStartup - t).ToString("0.000"));

        t = Time.realtimeSinceStartup;

        DateTime startDate = DateTime.Now;
        DateTime date = DateTime.Now;

        if (notifications != null && notifications.AllLocalNotifications != null)
        {
			Debug.Log ("LocalNotificationWrapper->_Start : notifications.AllLocalNotifications count is " + notifications.AllLocalNotifications.Count);

			// Each of the 12 passes walks every asset entry; pass n starts n months after now.
			int month = 0;

			while (month < 12)
			{
				foreach (LocalNotificationData notif in notifications.AllLocalNotifications)
				{
					if (notif == null)
						continue;

					string[] s = notif.Week.Split('_');
					// The number after the first underscore is the week, e.g. "Week_3" gives 3,
					// which places that entry (3-1)*7 = 14 days after the pass start; 1 or less
					// uses the start itself.
					int week = int.Parse(s[1].Trim());

					if (week > 1)
						date = startDate.AddDays((week - 1) * 7);
					else
						date = startDate;
					
					foreach (var notifDay in notif.Days)
					{
                        if (notifDay == null)
                            continue;

						// Gives the next occurrence of that weekday on or after date.
						DateTime triggerDate = NextDayOfWeek(date, notifDay.Day);

						string[] time = notifDay.Time.Split (':');

                        // Time is split on ':' into hours and minutes, e.g. "18:30" gives 18:30:00
                        // on the trigger day.
                        triggerDate = ChangeTime(triggerDate, int.Parse(time[0]), int.Parse(time[1]), 0, 0);
						// This string only appears in the expired-time log.
						string type = notifDay.Day+"_"+notif.Week;


					    // GetMessage picks at random on each call, so the body and the ticker text
					    // can be different messages.
					    ScheduleNotification(type, triggerDate, ConfigFile.AppName, notifDay.GetMessage(), notifDay.GetMessage());

						// One frame per scheduled day spreads the plugin calls across frames.
						yield return null;
					}
				}

				// Twelve passes, each moved forward one month from the last pass's start date.
				startDate = startDate.AddMonths(1);
				date = startDate;
				month++;
			}
        }
			
		Debug.Log("LocalNotificationWrapper->_Start : t4 : " + (Time.realtimeSinceStartup - t).ToString("0.000"));

        t = Time.realtimeSinceStartup;
        Save();
        Debug.Log("LocalNotificationWrapper->_Start : t5 : " + (Time.realtimeSinceStartup - t).ToString("0.000"));

        yield break;
    }
    /// <summary>
    /// Adds 0 to 6 days and keeps the time of day: from a Friday (5) to a Monday (1), target
    /// becomes 8 and the result is 3 days later.
    /// </summary>
    public DateTime NextDayOfWeek(DateTime from, DayOfWeek dayOfWeek)
    {
        int start = (int)from.DayOfWeek;
        int target = (int)dayOfWeek;
        if (target < start)
            target += 7;
        return from.AddDays(target - start);
    }

    /// <summary>
    /// Keeps the date and Kind and replaces the time; out-of-range parts make the DateTime
    /// constructor throw.
    /// </summary>
    public DateTime ChangeTime(DateTime dateTime, int hours, int minutes, int seconds, int milliseconds)
    {
        return new DateTime (
                dateTime.Year,
                dateTime.Month,
                dateTime.Day,
				hours, minutes, seconds, milliseconds,
                dateTime.Kind);
    }

    /// <summary>
    /// The handler added here is removed in OnDisable, so it is attached only while the component
    /// is enabled.
    /// </summary>
    void OnEnable()
    {
        EtceteraAndroidManager.notificationReceivedEvent += notificationReceivedEvent;
    }

    void OnDisable()
    {
        // Remove all event handlers
        EtceteraAndroidManager.notificationReceivedEvent -= notificationReceivedEvent;
    }

    public void ScheduleNotification(string type, DateTime triggerTime, string title, string msg, string tickerText = "", string extraData = "")
    {
        // Past trigger times are logged and skipped, and no id is recorded for them.
        if (triggerTime < DateTime.Now)
        {
            Debug.Log("Time Expired " + triggerTime + " type : " + type + " Msg : " + msg);
            return;
        }

        try {

            // Seconds from now, truncated: a trigger 90.7 s away gives 90.
            long triggerTimeSecondsOffset = (long)triggerTime.Subtract(DateTime.Now).TotalSeconds;

            int identifier = EtceteraAndroid.scheduleNotification(triggerTimeSecondsOffset, title, msg, tickerText, extraData, "pw_notification", "pw_notificationlarge", -1);
            // The plugin's id is stored as text so AndroidCancelAllNotifications can cancel it
            // later.
            scheduledNotifications.Add(identifier.ToString());

        } catch (Exception ex) {

            // On a plugin failure the exception is logged and no id is recorded.
            Debug.LogException (ex);
        }
    }

    private void notificationReceivedEvent(string extraData)
    {
        Debug.Log("notificationReceivedEvent: " + extraData);
    }

    private void ClearBadge()
    {
    }

    private void Load()
    {
        // Always starts from a new list and drops null or empty ids from the saved JSON array.
        scheduledNotifications = new List<string>();

        string temp = EncryptedPlayerPrefs.GetString(PrefsKey, string.Empty);

        if (!string.IsNullOrEmpty(temp))
        {
            List<string> notificationListTemp = JsonMapper.ToObject<List<string>>(temp);

            if (notificationListTemp != null)
            {
                foreach (string key in notificationListTemp)
                {
                    if (!string.IsNullOrEmpty(key))
                    {
                        scheduledNotifications.Add(key);
                    }
                }
            }
        }
    }

    private void Save()
    {
        string temp = JsonMapper.ToJson(scheduledNotifications);

        if (!string.IsNullOrEmpty(temp))
        {
            EncryptedPlayerPrefs.SetString(PrefsKey, temp);
            EncryptedPlayerPrefs.Save();
        }
    }

    private void OnApplicationPause(bool paused)
    {
        ClearBadge();
    }
    private IEnumerator AndroidCancelAllNotifications()
    {
		// Load must run first; the exception is raised when StartCoroutine first advances this
		// iterator.
		if (scheduledNotifications == null)
			throw new ArgumentNullException ("AndroidCancelAllNotifications scheduled notifications list is null");

        if (scheduledNotifications != null)
        {
			Debug.Log ("LocalNotificationWrapper->AndroidCancelAllNotifications : scheduledNotifications count is " + scheduledNotifications.Count);

            foreach (string key in scheduledNotifications)
            {
                int id = -1;
                // Ids that do not parse as integers are skipped, but they still take a frame.
                if (int.TryParse(key, out id))
                {
                    EtceteraAndroid.cancelNotification(id);
                }

                yield return null;
            }
        }

        // The list is replaced only after every cancel call has been made.
        scheduledNotifications = new List<string>();
    }
}
