/*
 * Asks an information server for an on/off flag and a second server for a schedule of events, and
 * caches both in PlayerPrefs. Start sends the flag request first and then runs GetEvents. HasEvent
 * reads only the cached JSON, so until a fetch succeeds it relies on values saved on an earlier
 * run, or on an empty list. Update and OnLevelWasLoaded call Apply, which re-evaluates every
 * registered RamadanEnabled and then plays their animations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class RamadanManager : MonoBehaviour
{
    public class EventInfo
    {
        public string Name;
    }

    class EventData
    {
        public List<EventInfo> Events = new List<EventInfo>();
    }

    public bool Ramadan;
    private bool ramadan_;
    public List<RamadanEnabled> Enable = new List<RamadanEnabled>();
    public List<RamadanEnabled> Disable = new List<RamadanEnabled>();

    bool once_ = true;

    public static bool HasEvent(string name)
    {
        // When nothing is stored, the default is the JSON of an empty EventData, so every name is
        // reported as absent.
        var eventData = JsonMapper.ToObject<EventData>(PlayerPrefs.GetString("Ramadan_EventData", JsonMapper.ToJson(new EventData())));
        return eventData.Events.Exists(e => e.Name == name);
    } 

    IEnumerator Start()
    {
        int ramadan = PlayerPrefs.GetInt("Ramadan", 0);

        WWWForm form = new WWWForm();
        form.AddField("bundle", GameConfig.bundleIdentifier);
        WWW www = new WWW(ConfigFile.InformationServer + "on_ramadan.jsp", form);
        yield return www;

        // On a network error the previously stored value is written back unchanged.
        if (www.error == null)
        {
            if (www.text.Trim() == "true")
            {
                ramadan = 1;
            }
            else
            {
                ramadan = 0;
            }
        }

        PlayerPrefs.SetInt("Ramadan", ramadan);
        // Changing Ramadan makes Update see a mismatch with ramadan_ and call Apply on the next
        // frame.
        Ramadan = (ramadan != 0);

        yield return StartCoroutine(GetEvents());
    }

    IEnumerator GetEvents()
    {
        WWWForm form = new WWWForm();
        form.AddField("bundle", GameConfig.bundleIdentifier);
        WWW www = new WWW(ConfigFile.InAppVerificationServer + "get_schedule_event.jsp", form);
        yield return www;

        if (www.error == null)
        {
            JsonData jData = JsonMapper.ToObject(www.text);
            if (jData.IsObject)
            {
                // An object with a string "Error" field is logged and stores nothing. If reading
                // that field fails, the catch treats the response as an event list.
                try
                {
                    string err = (string)jData["Error"];
                    Debug.LogError(err);
                }
                catch
                {
                    try
                    {
                        JsonData events = jData["Events"];
                        if (events.IsArray)
                        {
                            EventData eventData = new EventData();

                            for (int i = 0; i < events.Count; ++i)
                            {
                                JsonData eventObj = events[i];
                                string eventName = (string)eventObj["name"];
                                bool enabled = (bool)eventObj["enable"];
                                JsonData time = eventObj["time"];
                                int timeRepeat = (int)time["repeat"];
                                // Times arrive as strings of milliseconds since 1970-01-01. For
                                // example, start_time "86400000" means 1970-01-02 and duration
                                // "3600000" means one hour.
                                long startTime = long.Parse((string)time["start_time"]);
                                long duration = long.Parse((string)time["duration"]);

                                var origin = new DateTime(1970, 1, 1);
                                DateTime startDate = origin.AddTicks(startTime * TimeSpan.TicksPerMillisecond);
                                TimeSpan dur = TimeSpan.FromMilliseconds(duration);

                                // An event is kept only if the current time is after its start and
                                // less than its duration past it, and only if it is enabled.
                                if (DateTime.Now - startDate < dur && DateTime.Now > startDate)
                                {
                                    if (enabled)
                                    {
                                        eventData.Events.Add(new EventInfo
                                        {
                                            Name = eventName
                                        });
                                    }
                                    
                                }

                                Debug.Log("Found Event: " + eventName);
                            }

                            // Replaces the whole cached list. If any event fails to parse, the
                            // exception skips this write and the old cache stays.
                            PlayerPrefs.SetString("Ramadan_EventData", JsonMapper.ToJson(eventData));
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }

    void Update()
    {
        // once_ starts true, so Apply also runs on the first frame.
        if (ramadan_ != Ramadan)
        {
            ramadan_ = Ramadan;
            once_ = true;
        }

        if (once_)
        {
            once_ = false;
            Apply();
        }
    }

    void OnLevelWasLoaded()
    {
        Apply();
    }

    void Apply()
    {
        // Visibility is re-evaluated before any animation plays, so PlayAnimation sees the new
        // active states.
        foreach (KeyValuePair<int, RamadanEnabled> pair in RamadanEnabled.All)
        {
            pair.Value.StartEventLogic();
        }

        foreach (RamadanEnabled re in Enable)
        {
            re.PlayAnimation();
        }

        foreach (RamadanEnabled re in Disable)
        {
            if (re.gameObject.active)
                re.PlayAnimation();
        }
    }
}
