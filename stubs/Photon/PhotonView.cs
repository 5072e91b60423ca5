// Stand-in for Photon PUN classic (PhotonView, Photon.PunBehaviour, PunRPC, IPunObservable, PhotonStream,
// PhotonMessageInfo): only what the project's scripts call. An RPC runs the [PunRPC] methods of that name
// on every MonoBehaviour of the view's GameObject: All at once here, MasterClient or a player here only
// when that is the local client, Others only on the peers (nothing here).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public interface IPunObservable
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

public struct PhotonMessageInfo
{
    public readonly PhotonPlayer sender;
    public readonly PhotonView photonView;
    public readonly double timestamp;

    public PhotonMessageInfo(PhotonPlayer player, int serverTimestamp, PhotonView view)
    {
        sender = player;
        photonView = view;
        timestamp = (uint)serverTimestamp / 1000.0;
    }
}

/// <summary>The values one view sends per serialization: written and read in the same order.</summary>
public class PhotonStream
{
    readonly List<object> data;
    int readIndex;

    internal PhotonStream(bool write, object[] incomingData)
    {
        isWriting = write;
        data = new List<object>(incomingData ?? new object[0]);
    }

    public bool isWriting { get; private set; }

    public void SendNext(object obj)
    {
        if (isWriting) data.Add(obj);
        else Debug.LogError("PhotonStream: SendNext on a stream being read.");
    }

    public object ReceiveNext()
    {
        if (!isWriting) return data[readIndex++];
        Debug.LogError("PhotonStream: ReceiveNext on a stream being written.");
        return null;
    }

    internal object[] ToArray() { return data.ToArray(); }
}

public class PhotonView : MonoBehaviour
{
    static readonly Dictionary<(Type, string), MethodInfo[]> rpcMethods = new Dictionary<(Type, string), MethodInfo[]>();

    internal int viewIdField;

    public int ownerId;

    /// <summary>Setting it registers the view under that id; the owner is id / 1000 (0: the room's).</summary>
    public int viewID
    {
        get { return viewIdField; }
        set
        {
            Unregister();
            ownerId = value / 1000;
            viewIdField = value;
            if (value != 0) PhotonNetwork.views[value] = this;
        }
    }

    public PhotonPlayer owner { get { return PhotonPlayer.Find(ownerId); } }

    /// <summary>PUN's isMine: owned by the local player, or the master's while the owner is not in the room.</summary>
    public bool isLocal { get { return ownerId == PhotonNetwork.player.ID || (owner == null && PhotonNetwork.isMasterClient); } }

    /// <summary>Takes effect here at once (and goes to the other clients).</summary>
    public void TransferOwnership(PhotonPlayer newOwner) { ownerId = newOwner.ID; }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (!PhotonNetwork.CanUseNetwork("RPC " + methodName)) return;
        PhotonHost.Sent.Add((viewID, methodName, target, parameters));
        if (target == PhotonTargets.All || (target == PhotonTargets.MasterClient && PhotonNetwork.isMasterClient))
            Execute(methodName, parameters, PhotonNetwork.player);
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        if (!PhotonNetwork.CanUseNetwork("RPC " + methodName)) return;
        PhotonHost.Sent.Add((viewID, methodName, targetPlayer, parameters));
        if (targetPlayer == PhotonNetwork.player) Execute(methodName, parameters, PhotonNetwork.player);
    }

    /// <summary>Runs the RPC on this client; a trailing PhotonMessageInfo parameter gets the sender.</summary>
    internal void Execute(string methodName, object[] args, PhotonPlayer sender)
    {
        args = args ?? new object[0];
        var info = new PhotonMessageInfo(sender, PhotonNetwork.ServerTimestamp, this);
        int receivers = 0;
        foreach (var mb in GetComponents<MonoBehaviour>())
            foreach (var m in RpcMethods(mb.GetType(), methodName))
            {
                var ps = m.GetParameters();
                bool withInfo = ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo);
                if (ps.Length != args.Length && !withInfo) continue;
                if (args.Where((a, i) => a == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(a)).Any()) continue;
                receivers++;
                try { m.Invoke(mb, withInfo ? args.Append(info).ToArray() : args); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw(); }
            }
        if (receivers == 0)
            Debug.LogError("RPC " + methodName + " on view " + viewID + ": no [PunRPC] method takes these arguments: "
                + string.Join(", ", args.Select(a => a == null ? "null" : a.GetType().Name)));
    }

    static MethodInfo[] RpcMethods(Type type, string name)
    {
        if (rpcMethods.TryGetValue((type, name), out var found)) return found;
        var list = new List<MethodInfo>();
        for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (m.Name == name && m.IsDefined(typeof(PunRPC), true) && !list.Any(d => d.GetBaseDefinition() == m.GetBaseDefinition())) list.Add(m);
        return rpcMethods[(type, name)] = list.ToArray();
    }

    void Unregister()
    {
        if (PhotonNetwork.views.TryGetValue(viewIdField, out var v) && ReferenceEquals(v, this)) PhotonNetwork.views.Remove(viewIdField);
    }

    void OnDestroy() { Unregister(); }
}

namespace Photon
{
    public class PunBehaviour : UnityEngine.MonoBehaviour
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

        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
        {
        }
    }
}
