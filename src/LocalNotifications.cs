/*
 * Data types for a ScriptableObject that describes notifications. Each entry names a week and
 * lists days, and each day has a time and message sets localized by SystemLanguage. GetMessage
 * picks one set at random and returns its text in the device language, then in English, then a
 * fixed default.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;
using Prime31;

[System.Serializable]
public class NotificationMessage
{
    public SystemLanguage language;
    public string text;
}

[System.Serializable]
public class NotificationMessages
{
    public List<NotificationMessage> LocalizedMsg;
}

[System.Serializable]
public class NotificationDay
{
    public DayOfWeek Day;
    public string Time;
    public List<NotificationMessages> Messages;

    public string GetMessage()
    {
        // With integer bounds Range excludes the maximum, giving an index from 0 to Count-1.
        int index = UnityEngine.Random.Range(0, Messages.Count);
        NotificationMessages rndMsg = Messages[index];

        NotificationMessage RESULT = rndMsg.LocalizedMsg.Find(x => x.language == Application.systemLanguage);

        if (RESULT != null)
            return RESULT.text;

        RESULT = rndMsg.LocalizedMsg.Find(x => x.language == SystemLanguage.English);

        if (RESULT != null)
            return RESULT.text;


        return "Come back, your cars are getting dusty!";
    }
}

[System.Serializable]
public class LocalNotificationData
{
	public string Week;
	public List<NotificationDay> Days;
}

public class LocalNotifications: ScriptableObject
{
    public List<LocalNotificationData> AllLocalNotifications;
}
