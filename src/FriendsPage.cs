/*
 * Syncs the inherited friends list with the entries of each received list for which isFriend
 * holds. It adds those not yet present by friendID, then drops held entries that no longer report
 * isFriend. The inherited update flag is set to whether any add or removal happened.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FriendsPage : InboxHandler {

    // Use this for initialization
    void Start()
    {
        base.Start();
    }

    protected void OnEnable()
    {
        base.OnEnable();
    }

    protected void OnDisable()
    {
        base.OnDisable();
    }

    public override void OnReceiveIMFriend(List<IMResponeFriend> iMFriends)
    {
        if (iMFriends == null)
        {
            throw (new System.ArgumentNullException());
        }
        
        List<IMResponeFriend> friendsList = iMFriends.FindAll(
                x => x.isFriend());

        bool isUpdated = false;
        foreach (IMResponeFriend friend in friendsList)
        {
            // A duplicate friendID is skipped, so the first object held for an ID stays in the
            // list.
            if (!friends.Exists( x => x.friendID.Equals(friend.friendID)))
            {
                friends.Add(friend);
                isUpdated = true;
            }
        }

        List<IMResponeFriend> notFriendsList = new List<IMResponeFriend>();

        // The check reads the held objects, not the incoming ones.
        foreach (var friend in friends)
        {
            if (friend.isFriend() == false)
            {
                notFriendsList.Add(friend);
            }
        }

        foreach (var friend in notFriendsList)
        {
            friends.Remove(friend);
            isUpdated = true;
        }

        update = isUpdated;
    }
}
