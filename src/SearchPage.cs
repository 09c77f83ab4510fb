/*
 * OnSearch sends the trimmed input to InboxManager.SearchUsers. Results arrive through the
 * OnReceiveIMUserSearch event, which is subscribed only while enabled. The next Update asks
 * betterList to fill that many rows, and UpdateItems fills the SearchItem rows from a starting
 * index.
 */
using System.Collections.Generic;
using UnityEngine;

/// Player search in the inbox: sends the typed name to the inbox server and lists the players found in SearchItem rows.
public class SearchPage : MonoBehaviour
{
    public UIInput input;
    public BetterList betterList;
    public List<IMUserSearch> users = new List<IMUserSearch>();
    bool update;

    void OnEnable()
    {
        InboxManager.OnReceiveIMUserSearch += OnReceiveIMUserSearch;
    }

    void OnDisable()
    {
        InboxManager.OnReceiveIMUserSearch -= OnReceiveIMUserSearch;
    }

    void OnSearch()
    {
        string text = input.text.Trim();
        if (text.Length > 0 && InboxManager.instance != null)
        {
            InboxManager.instance.SearchUsers(text);
        }
    }

    void OnSubmit(string text)
    {
        OnSearch();
    }

    void OnReceiveIMUserSearch(List<IMUserSearch> found)
    {
        // Only flagged here, so several results before one frame cause a single refill with the
        // latest list.
        users = found;
        update = true;
    }

    void Update()
    {
        if (update)
        {
            update = false;
            betterList.DoFilling(users.Count);
        }
    }

    public void UpdateItems(int index)
    {
        SearchItem[] rows = betterList.transform.GetComponentsInChildren<SearchItem>();
        for (int i = 0; i < rows.Length; ++i)
        {
            // index is one-based: with index 1 the first row shows users[0], and rows past the end
            // get null.
            int itemIndex = i + index - 1;
            rows[i].Setup(itemIndex >= 0 && itemIndex < users.Count ? users[itemIndex] : null, itemIndex);
        }
    }
}
