/*
 * Builds the page's friends list from received friend requests that are not blocked. It adds new
 * ones by friendID, drops held ones that no longer qualify, and sets the inherited update flag on
 * any change. Start calls Refresh, which clears the list and reloads it from InboxManager's full
 * request list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FriendRequestsPage : InboxHandler {

    // Use this for initialization
    void Start()
    {
        Refresh();
    }

    void OnEnable()
    {
        base.OnEnable();
    }

    void OnDisable()
    {
        base.OnDisable();
    }

    public void Refresh()
    {
        // After clearing, every incoming request counts as new, so update ends up true whenever at
        // least one unblocked request is received.
        friends.Clear();
        OnReceiveIMFriend(InboxManager.instance.GetAllFriendRequests());
    }

    public override void OnReceiveIMFriend(List<IMResponeFriend> iMFriends)
    {
        if (iMFriends == null)
        {
            throw (new System.ArgumentNullException());
        }

        List<IMResponeFriend> friendRequestList = iMFriends.FindAll(
                x => x.isFriendRequestReceived() && !x.isBlocked);

        bool isUpdated = false;
        foreach (IMResponeFriend friend in friendRequestList)
        {
            if (!friends.Exists(x => x.friendID.Equals(friend.friendID)))
            {
                friends.Add(friend);
                isUpdated = true;
            }
        }

        List<IMResponeFriend> notFriendReqsList = new List<IMResponeFriend>();

        foreach (var friend in friends)
        {
            // This is the exact negation of the filter above, so only held entries failing either
            // condition are dropped.
            if (friend.isFriendRequestReceived() == false || friend.isBlocked)
            {
                notFriendReqsList.Add(friend);
            }
        }

        foreach (var friend in notFriendReqsList)
        {
            friends.Remove(friend);
            isUpdated = true;
        }

        update = isUpdated;
    }
}
