/*
 * Shows news newest-first in a BetterList. On enable it subscribes to
 * InboxManager.OnReceiveIMNews, feeds in the current allNews and fills the list. OnReceiveIMNews
 * only stores, sorts and flags, and Update performs the refresh. UpdateItems maps the visible rows
 * to entries from a 1-based start index and records their IDs in myNews.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NewsPage : MonoBehaviour {
    public List<IMNews> news = new List<IMNews>();
    public BetterList betterList;

    protected List<string> myNews = new List<string>();

    void Start() {
	
	}

    void OnEnable()
    {
        InboxManager.OnReceiveIMNews += OnReceiveIMNews;
        // The negated comparison sorts descending, so creation times 100 and 200 come out as 200
        // then 100.
        InboxManager.instance.allNews.Sort(delegate(IMNews x, IMNews y) {
            return (-1) * x.creationTimeInLong().CompareTo(y.creationTimeInLong());
        });

        OnReceiveIMNews(InboxManager.instance.allNews);

        // Fills the list at once. The flag set just above makes Update refresh again on the next
        // frame.
        Refresh();
        InboxUIHandler.instance.Reset();
    }

    void OnDisable()
    {
        InboxManager.OnReceiveIMNews -= OnReceiveIMNews;
    }

    /// <summary>
    /// Update the specified items using the news entries from the 1-based index.
    /// </summary>

    public void UpdateItems(int index)
    {
        List<string> temp = new List<string>();

        NewsItem[] rows = betterList.transform.GetComponentsInChildren<NewsItem>();

        // Update all of the visible elements
        for (int i = 0; i < rows.Length; ++i)
        {
            // For start index 1, row 0 maps to entry 0; for index 3, row 2 maps to entry 4.
            int itemIndex = i + index;
            --itemIndex;
            if (news.Count > itemIndex && itemIndex >= 0)
            {
                IMNews data = news[(itemIndex)];
                rows[i].Setup(data, itemIndex);
                temp.Add(data.id);
            }
            else
            {
                // Rows past the end of the list, or before its start, are cleared with null and
                // -1.
                rows[i].Setup(null, -1);
            }
        }

        // myNews is replaced only after every row is set, so it always lists exactly the entries
        // now shown.
        myNews.Clear();
        myNews.AddRange(temp);
    }

    /// <summary>
    /// Refresh the ScrollView
    /// </summary>

    public void Refresh()
    {
        betterList.DoFilling(news.Count);
    }

    // ---------------------------------------------------------


    private bool update = false;
    /// <summary>
    /// Several receive calls within one frame collapse into a single Refresh.
    /// </summary>
    public void Update()
    {
        if ( update )
        {
            update = false;
            Refresh();
        }
    }

    public void OnReceiveIMNews(List<IMNews> n)
    {
        // The received list is stored by reference, so the in-place sort below also reorders the
        // caller's list.
        news = n;
        news.Sort(delegate(IMNews x, IMNews y) {
            return (-1) * x.creationTimeInLong().CompareTo(y.creationTimeInLong());
        });

        update = true;
    }
}
