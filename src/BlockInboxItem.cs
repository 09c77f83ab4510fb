/*
 * Inbox row for a blocked friend. It shows no last message or mute icon, and its delete action
 * asks InboxManager to unblock the friend by ID.
 */
using System;
using UnityEngine;

public class BlockInboxItem : InboxItem {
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

    private void OnDelete() {
        if (friend == null) {
            throw new ArgumentNullException();
        }
        Debug.Log("OnDelete : " + friend.name);
        InboxManager.instance.UnBlockFriend(friend.friendID);
    }
}
