using System.Collections.Generic;
using UnityEngine;

/// Base of the inbox pages that list players: keeps the page's players (each page's OnReceiveIMFriend picks its own
/// from the inbox's list) and fills the BetterList's InboxItem rows from them when shown and in the frame after a change.
public class InboxHandler : MonoBehaviour
{
    public BetterList betterList;
    public List<IMResponeFriend> friends = new List<IMResponeFriend>();
    protected bool update;

    protected void Start()
    {
        if (InboxManager.instance != null)
        {
            OnReceiveIMFriend(InboxManager.instance.GetAllFriends());
        }
        Fill();
    }

    protected void OnEnable()
    {
        InboxManager.OnReceiveIMFriends += OnReceiveIMFriend;
        if (InboxManager.instance != null)
        {
            OnReceiveIMFriend(InboxManager.instance.GetAllFriends());
        }
        Fill();
    }

    protected void OnDisable()
    {
        InboxManager.OnReceiveIMFriends -= OnReceiveIMFriend;
    }

    public virtual void OnReceiveIMFriend(List<IMResponeFriend> iMFriends)
    {
    }

    protected void Update()
    {
        if (update)
        {
            Fill();
        }
    }

    void Fill()
    {
        update = false;
        if (betterList != null)
        {
            betterList.DoFilling(friends.Count);
        }
    }

    /// Sent by the BetterList with its first visible row (counted from 1, as in NewsPage).
    public void UpdateItems(int index)
    {
        InboxItem[] rows = betterList.transform.GetComponentsInChildren<InboxItem>();
        for (int i = 0; i < rows.Length; ++i)
        {
            int itemIndex = i + index - 1;
            if (itemIndex >= 0 && itemIndex < friends.Count)
            {
                rows[i].Setup(friends[itemIndex], itemIndex);
            }
            else
            {
                rows[i].Setup(null, -1);
            }
        }
    }
}
