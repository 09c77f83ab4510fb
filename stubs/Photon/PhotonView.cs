// Stand-in for PUN's PhotonView, Photon.MonoBehaviour, PunRPC, PhotonMessageInfo and PhotonStream: RPCs run by reflection in this process, streams are value queues.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        PhotonView pvCache;

        public PhotonView photonView
        {
            get
            {
                if (pvCache == null) pvCache = GetComponent<PhotonView>();
                return pvCache;
            }
        }
    }
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered }

public class PhotonMessageInfo
{
    public PhotonPlayer sender;
    public double timestamp;
    public PhotonView photonView;

    public PhotonMessageInfo(PhotonPlayer sender, double timestamp, PhotonView view)
    {
        this.sender = sender;
        this.timestamp = timestamp;
        photonView = view;
    }
}

public class PhotonStream
{
    readonly Queue<object> data;

    public PhotonStream(bool write, object[] incomingData)
    {
        isWriting = write;
        data = new Queue<object>(incomingData ?? new object[0]);
    }

    public bool isWriting { get; private set; }

    public void Serialize<T>(ref T value)
    {
        if (isWriting) { data.Enqueue(value); return; }
        if (data.Count == 0) return;
        object o = data.Dequeue();
        value = o is T ? (T)o : (T)Convert.ChangeType(o, typeof(T));
    }

    public object[] ToArray()
    {
        return data.ToArray();
    }
}

public class PhotonView : Photon.MonoBehaviour
{
    int id;
    int _prefix = -1;
    public int ownerId;
    public int group;
    public bool enableRegister = true;
    public Component observed;
    public object[] instantiationData;

    public int viewID
    {
        get { return id; }
        set
        {
            Unregister();
            id = value;
            ownerId = value / PhotonNetwork.MAX_VIEW_IDS;
            if (enableRegister && value > 0) PhotonNetwork.views[value] = this;
        }
    }

    public int prefix
    {
        get { return _prefix < 0 ? PhotonNetwork.levelPrefix : _prefix; }
        set { _prefix = value; }
    }

    public PhotonPlayer owner { get { return PhotonNetwork.PlayerById(ownerId); } }

    public bool isMine
    {
        get { return ownerId == PhotonNetwork.player.ID || (ownerId == 0 && PhotonNetwork.isMasterClient); }
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        // Only targets that include the local player run, and they run at once. Others and
        // OthersBuffered do nothing here, nor does MasterClient on a client that is not master,
        // where PUN would send the call to the other players. Buffered targets keep nothing for
        // players who join later.
        if (target == PhotonTargets.All || target == PhotonTargets.AllBuffered ||
            (target == PhotonTargets.MasterClient && PhotonNetwork.isMasterClient))
            Execute(methodName, parameters);
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        // A call aimed at any other player is dropped, where PUN would deliver it to that player.
        if (targetPlayer != null && targetPlayer == PhotonNetwork.player) Execute(methodName, parameters);
    }

    void Execute(string methodName, object[] args)
    {
        args = args ?? new object[0];
        var info = new PhotonMessageInfo(PhotonNetwork.player, PhotonNetwork.time, this);
        bool found = false;
        foreach (var mb in GetComponents<UnityEngine.MonoBehaviour>())
            found |= Call(mb, methodName, args, info);
        if (!found) Debug.LogError("PhotonView with ID " + id + " has no method \"" + methodName + "\" that takes " + args.Length + " argument(s)");
    }

    void Unregister()
    {
        PhotonView v;
        if (enableRegister && PhotonNetwork.views.TryGetValue(id, out v) && v == this) PhotonNetwork.views.Remove(id);
    }

    void OnDestroy()
    {
        Unregister();
    }

    internal void SerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        var args = new object[] { stream };
        if (observed is UnityEngine.MonoBehaviour) { Call((UnityEngine.MonoBehaviour)observed, "OnPhotonSerializeView", args, info); return; }
        foreach (var mb in GetComponents<UnityEngine.MonoBehaviour>())
            Call(mb, "OnPhotonSerializeView", args, info);
    }

    static bool Call(UnityEngine.MonoBehaviour mb, string name, object[] args, PhotonMessageInfo info)
    {
        if (mb == null) return false;
        for (Type t = mb.GetType(); t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
        {
            foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (m.Name != name) continue;
                var ps = m.GetParameters();
                object[] callArgs = args;
                if (ps.Length == args.Length + 1 && ps[args.Length].ParameterType == typeof(PhotonMessageInfo))
                {
                    callArgs = new object[ps.Length];
                    args.CopyTo(callArgs, 0);
                    callArgs[args.Length] = info;
                }
                else if (ps.Length != args.Length) continue;
                if (!Fits(ps, callArgs)) continue;
                try
                {
                    object r = m.Invoke(mb, callArgs);
                    if (r is IEnumerator && mb.gameObject.activeInHierarchy) mb.StartCoroutine((IEnumerator)r);
                }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                return true;
            }
        }
        return false;
    }

    static bool Fits(ParameterInfo[] ps, object[] args)
    {
        for (int i = 0; i < ps.Length; i++)
        {
            var pt = ps[i].ParameterType;
            if (args[i] == null ? pt.IsValueType && Nullable.GetUnderlyingType(pt) == null : !pt.IsInstanceOfType(args[i])) return false;
        }
        return true;
    }
}

public static class PhotonExtensions
{
    public static PhotonView GetPhotonView(this GameObject go)
    {
        return go.GetComponent<PhotonView>();
    }
}
