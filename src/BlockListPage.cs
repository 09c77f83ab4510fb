/*
 * Keeps the inherited friends list in step with the blocked entries of each received list. Blocked
 * entries not yet held, matched by friendID, are added, and held entries whose own isBlocked is
 * false are dropped. The inherited update flag is set to whether anything changed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BlockListPage : InboxHandler {
   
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

        List<IMResponeFriend> blockedFriends = iMFriends.FindAll(
                x => x.isBlocked);

        bool isUpdated = false;
        foreach (IMResponeFriend friend in blockedFriends)
        {
            // An entry already held is kept as it is and not swapped for the incoming object, so
            // the removal pass below reads the held object's isBlocked.
            if (!friends.Exists(x => x.friendID.Equals(friend.friendID)))
            {
                friends.Add(friend);
                isUpdated = true;
            }
        }

        List<IMResponeFriend> notFriendsList = new List<IMResponeFriend>();

        foreach (var friend in friends)
        {
            if (friend.isBlocked == false)
            {
                notFriendsList.Add(friend);
            }
        }

        // Removal runs over a separate list because removing from friends inside the loop above
        // would break that enumeration.
        foreach (var friend in notFriendsList)
        {
            friends.Remove(friend);
            isUpdated = true;
        }

        update = isUpdated;
    }
}
