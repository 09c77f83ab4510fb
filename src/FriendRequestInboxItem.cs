/*
 * Inbox row for a pending friend request. It keeps the base row display but shows no last message
 * or mute icon. Accept and delete pass the friend's ID to InboxManager, and both throw when no
 * friend is bound.
 */
using System;
using UnityEngine;

public class FriendRequestInboxItem : InboxItem {
    private void Awake() {
        base.Awake();
    }

    private void OnEnable() {
        base.OnEnable();
    }

    private void OnDisable() {
        base.OnDisable();
    }

    public override void SetupOverride() {
    }

    private void OnAccept() {
        if (friend == null) {
            throw new ArgumentNullException();
        }
        Debug.Log("OnAccept : " + friend.name);
        InboxManager.instance.AcceptFriendRequest(friend.friendID);
    }
    
    private void OnDelete() {
        if (friend == null) {
            throw new ArgumentNullException();
        }
        Debug.Log("OnDelete : " + friend.name);
        InboxManager.instance.DeleteFriendRequest(friend.friendID);        
    }

}
