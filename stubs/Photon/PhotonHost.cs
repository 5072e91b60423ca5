// Stand-in for the Photon server's other clients; not PUN's API. The host (a test, the start program)
// puts the local client in the room, adds simulated peers and makes them send RPCs, instantiate, stream
// and leave. Peers set player or room properties and ask for the master with the ordinary PhotonPlayer,
// Room and PhotonNetwork members: on the server they act alike whoever calls them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static class PhotonHost
{
    /// <summary>Every RPC the local client made: view id, method, target (PhotonTargets or PhotonPlayer), arguments.</summary>
    public static readonly List<(int viewID, string method, object target, object[] args)> Sent = new List<(int, string, object, object[])>();

    /// <summary>What PhotonNetwork.GetPing() answers, in ms.</summary>
    public static int ping = 30;

    /// <summary>Connects the local client and joins it to the room (made if none): it takes the next actor
    /// number, keeps its properties, is master if it is the first, and gets OnJoinedRoom.</summary>
    public static void JoinRoom()
    {
        if (PhotonNetwork.inRoom) return;
        PhotonNetwork.isConnected = true;
        PhotonNetwork.Join(PhotonNetwork.player);
        Host.SendToAll("OnJoinedRoom");
    }

    /// <summary>A simulated client joins the room (made if none) with the next actor number.</summary>
    public static PhotonPlayer AddPeer(Hashtable properties = null)
    {
        var peer = new PhotonPlayer(0);
        if (properties != null) foreach (var pair in properties) peer.CustomProperties[pair.Key] = pair.Value;
        PhotonNetwork.Join(peer);
        if (PhotonNetwork.inRoom) Host.SendToAll("OnPhotonPlayerConnected", peer);
        return peer;
    }

    /// <summary>The peer leaves: master switch, its objects removed, OnPhotonPlayerDisconnected.</summary>
    public static void RemovePeer(PhotonPlayer peer)
    {
        if (peer != PhotonNetwork.player) PhotonNetwork.Leave(peer);
    }

    /// <summary>An RPC from a peer reaches this client (as one sent to All, Others, or to this client).</summary>
    public static void PeerRPC(PhotonPlayer sender, int viewID, string methodName, params object[] args)
    {
        if (!PhotonNetwork.inRoom) return;
        var view = PhotonNetwork.FindView(viewID);
        if (view == null)
        {
            Debug.LogWarning("RPC " + methodName + " from a peer: view " + viewID + " is not here.");
            return;
        }
        try { view.Execute(methodName, args, sender); }
        catch (Exception e) { Host.Report(e); }
    }

    /// <summary>A peer's PhotonNetwork.Instantiate (or, as master, InstantiateSceneObject) arrives here.</summary>
    public static GameObject PeerInstantiate(PhotonPlayer sender, string prefabName, Vector3 position, Quaternion rotation, bool sceneObject = false)
    {
        return PhotonNetwork.Spawn(sender, prefabName, position, rotation, sceneObject);
    }

    /// <summary>One send of the serialization: every active view this client controls writes from its
    /// observed components; returns what each wrote, by view id.</summary>
    public static Dictionary<int, object[]> WritePass()
    {
        var written = new Dictionary<int, object[]>();
        if (!PhotonNetwork.inRoom) return written;
        foreach (var view in PhotonNetwork.views.Values.ToArray())
        {
            if (view == null || !view.isLocal || !view.gameObject.activeInHierarchy) continue;
            var stream = new PhotonStream(true, null);
            Serialize(view, stream, PhotonNetwork.player);
            var data = stream.ToArray();
            if (data.Length > 0) written[view.viewID] = data;
        }
        return written;
    }

    /// <summary>The owner's (a peer's) serialized values arrive: the view's observed components read them.</summary>
    public static void ReadView(int viewID, PhotonPlayer sender, params object[] values)
    {
        var view = PhotonNetwork.FindView(viewID);
        if (view != null) Serialize(view, new PhotonStream(false, values), sender);
    }

    static void Serialize(PhotonView view, PhotonStream stream, PhotonPlayer sender)
    {
        var info = new PhotonMessageInfo(sender, PhotonNetwork.ServerTimestamp, view);
        foreach (var mb in view.GetComponents<MonoBehaviour>())
            if (!(mb is PhotonView)) Host.Send(mb, "OnPhotonSerializeView", stream, info);
    }
}
