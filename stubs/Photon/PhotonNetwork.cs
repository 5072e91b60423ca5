// Stand-in for Photon PUN classic (PhotonNetwork, PhotonPlayer, Room, PhotonTargets) and the Photon server:
// only what the project's scripts call. One local client in process; the server's room, its players
// (the local one and the simulated peers that PhotonHost adds), properties, master client and the
// network-instantiated objects live here. Callbacks go by name to active MonoBehaviours (Host.SendToAll).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public enum PhotonTargets { All, Others, MasterClient }

public class PhotonPlayer
{
    public int ID { get; internal set; }

    public Hashtable CustomProperties { get; internal set; } = new Hashtable();

    public Hashtable customProperties { get { return CustomProperties; } }

    public bool IsMasterClient { get { return PhotonNetwork.inRoom && PhotonNetwork.masterId == ID; } }

    internal PhotonPlayer(int id) { ID = id; }

    /// <summary>Merges at once with the local callback; with expected values it is a server-side
    /// compare-and-swap that reaches every client (the sender too) on the next frame.</summary>
    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        PhotonNetwork.SetProperties(CustomProperties, propertiesToSet, expectedValues,
            changed => Host.SendToAll("OnPhotonPlayerPropertiesChanged", new object[] { new object[] { this, changed } }));
    }

    internal static PhotonPlayer Find(int id) { return PhotonNetwork.inRoom ? PhotonNetwork.players.FirstOrDefault(p => p.ID == id) : null; }
}

public class Room
{
    public Hashtable CustomProperties { get; internal set; } = new Hashtable();

    public bool IsOpen = true;

    public byte MaxPlayers;

    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        PhotonNetwork.SetProperties(CustomProperties, propertiesToSet, expectedValues,
            changed => Host.SendToAll("OnPhotonCustomRoomPropertiesChanged", changed));
    }
}

public class RoomOptions
{
    public byte MaxPlayers;
    public Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby;
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}

public static class PhotonNetwork
{
    // Server and client state (cleared by Host.Reset).
    internal static Room serverRoom;
    internal static List<PhotonPlayer> players;
    internal static int masterId, nextActor;
    internal static bool isConnected;
    internal static PhotonPlayer local;
    internal static Dictionary<int, PhotonView> views;
    internal static Dictionary<GameObject, int> instantiated;
    internal static Dictionary<int, int> lastSubId;
    internal static HashSet<int> manualIds;

    static PhotonNetwork()
    {
        ResetState();
        Host.resetHooks += ResetState;
    }

    static void ResetState()
    {
        serverRoom = null;
        players = new List<PhotonPlayer>();
        masterId = 0;
        nextActor = 1;
        isConnected = false;
        local = new PhotonPlayer(-1);
        views = new Dictionary<int, PhotonView>();
        instantiated = new Dictionary<GameObject, int>(ReferenceEqualityComparer.Instance);
        lastSubId = new Dictionary<int, int>();
        manualIds = new HashSet<int>();
        PhotonHost.Sent.Clear();
        PhotonHost.ping = 30;
    }

    internal static bool inRoom { get { return serverRoom != null && players.Contains(local); } }

    public static bool connected { get { return isConnected; } }

    public static PhotonPlayer player { get { return local; } }

    public static Room room { get { return inRoom ? serverRoom : null; } }

    /// <summary>A new array on each call, in actor order.</summary>
    public static PhotonPlayer[] playerList { get { return inRoom ? players.ToArray() : new PhotonPlayer[0]; } }

    public static PhotonPlayer[] otherPlayers { get { return playerList.Where(p => p != local).ToArray(); } }

    public static bool isMasterClient { get { return local.IsMasterClient; } }

    public static PhotonPlayer masterClient { get { return PhotonPlayer.Find(masterId); } }

    /// <summary>The server's clock in ms, shared by every client (here the engine's real time).</summary>
    public static int ServerTimestamp { get { return (int)(long)(Time.realtimeSinceStartup * 1000.0); } }

    public static int GetPing() { return PhotonHost.ping; }

    public static void RecoverFromSceneLoad() { }

    /// <summary>Connects on the next frame and joins the lobby, as PUN does with autoJoinLobby.</summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        Host.RunOnMainThread(() =>
        {
            isConnected = true;
            Host.SendToAll("OnJoinedLobby");
        });
        return true;
    }

    /// <summary>Joins the server's room if it is open, has space and holds the expected properties;
    /// otherwise OnPhotonRandomJoinFailed (next frame).</summary>
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        Host.RunOnMainThread(() =>
        {
            var r = serverRoom;
            bool fits = r != null && r.IsOpen && (r.MaxPlayers == 0 || players.Count < r.MaxPlayers)
                && (expectedMaxPlayers == 0 || r.MaxPlayers == expectedMaxPlayers)
                && (expectedCustomRoomProperties == null || expectedCustomRoomProperties.All(e => Equals(r.CustomProperties[e.Key], e.Value)));
            if (!fits)
            {
                Host.SendToAll("OnPhotonRandomJoinFailed", new object[] { new object[] { (short)32760, "no open room fits the request" } });
                return;
            }
            Join(local);
            Host.SendToAll("OnJoinedRoom");
        });
        return true;
    }

    /// <summary>Makes the server's room with the options (it must be empty) and joins it as master.</summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        Host.RunOnMainThread(() =>
        {
            if (serverRoom != null && players.Count > 0)
            {
                Debug.LogWarning("CreateRoom: the stand-in's one room is taken.");
                return;
            }
            serverRoom = new Room { MaxPlayers = roomOptions == null ? (byte)0 : roomOptions.MaxPlayers };
            if (roomOptions != null && roomOptions.CustomRoomProperties != null) Merge(serverRoom.CustomProperties, roomOptions.CustomRoomProperties);
            Join(local);
            Host.SendToAll("OnJoinedRoom");
        });
        return true;
    }

    /// <summary>Not connected at once; the room is left and OnDisconnectedFromPhoton comes on the next frame.</summary>
    public static void Disconnect()
    {
        if (!isConnected) return;
        isConnected = false;
        Host.RunOnMainThread(() =>
        {
            LocalLeave();
            Host.SendToAll("OnDisconnectedFromPhoton");
        });
    }

    public static bool LeaveRoom(bool becomeInactive = true)
    {
        if (!inRoom)
        {
            Debug.LogWarning("LeaveRoom: not in a room.");
            return false;
        }
        Host.RunOnMainThread(LocalLeave);
        return true;
    }

    /// <summary>Any client may ask; the server swaps the master only if it is still the one the
    /// asker saw, then every client gets OnMasterClientSwitched (next frame).</summary>
    public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
    {
        if (!CanUseNetwork("SetMasterClient") || masterClientPlayer == null) return false;
        int expected = masterId;
        Host.RunOnMainThread(() =>
        {
            if (!inRoom || masterId != expected || !players.Contains(masterClientPlayer) || masterId == masterClientPlayer.ID) return;
            masterId = masterClientPlayer.ID;
            Host.SendToAll("OnMasterClientSwitched", masterClientPlayer);
        });
        return true;
    }

    /// <summary>Master only: the kicked client leaves the room (next frame).</summary>
    public static bool CloseConnection(PhotonPlayer kickPlayer)
    {
        if (!CanUseNetwork("CloseConnection")) return false;
        if (!isMasterClient)
        {
            Debug.LogError("CloseConnection: only the master may remove a player.");
            return false;
        }
        if (kickPlayer == local) return LeaveRoom();
        Host.RunOnMainThread(() => PhotonHost.RemovePeer(kickPlayer));
        return true;
    }

    public static int AllocateViewID()
    {
        int id = NewViewId(local.ID);
        manualIds.Add(id);
        return id;
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        if (!CanUseNetwork("Instantiate " + prefabName)) return null;
        return Spawn(local, prefabName, position, rotation, false);
    }

    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (!CanUseNetwork("InstantiateSceneObject " + prefabName)) return null;
        if (!isMasterClient)
        {
            Debug.LogError("InstantiateSceneObject " + prefabName + ": only the master may make room objects.");
            return null;
        }
        return Spawn(local, prefabName, position, rotation, true);
    }

    /// <summary>Removes a network-instantiated object on all clients (owner or master only); other
    /// objects are left alone with an error, as PUN does.</summary>
    public static void Destroy(GameObject targetGo)
    {
        var view = targetGo == null ? null : targetGo.GetComponent<PhotonView>();
        if (view == null || !instantiated.ContainsKey(targetGo))
        {
            Debug.LogError("Destroy: " + targetGo + " was not made by PhotonNetwork.Instantiate; left as it is.");
            return;
        }
        if (!view.isLocal && !isMasterClient)
        {
            Debug.LogError("Destroy: " + view + " belongs to another player and this client is not the master; left as it is.");
            return;
        }
        instantiated.Remove(targetGo);
        UnityEngine.Object.Destroy(targetGo);
    }

    // ---- inner workings ------------------------------------------------------------------------

    internal static bool CanUseNetwork(string what)
    {
        if (isConnected && inRoom) return true;
        Debug.LogWarning(what + ": the client is not connected and in a room; nothing is sent.");
        return false;
    }

    internal static void SetProperties(Hashtable target, Hashtable props, Hashtable expected, Action<Hashtable> changed)
    {
        if (props == null) return;
        var copy = new Hashtable();
        foreach (var pair in props) if (pair.Key is string) copy[pair.Key] = pair.Value;
        if (expected == null || expected.Count == 0 || !inRoom)
        {
            Merge(target, copy);
            changed(copy);
            return;
        }
        Host.RunOnMainThread(() =>
        {
            if (!inRoom || expected.Any(e => !Equals(target[e.Key], e.Value))) return;
            Merge(target, copy);
            changed(copy);
        });
    }

    static void Merge(Hashtable target, Hashtable changes)
    {
        foreach (var pair in changes)
        {
            if (pair.Value == null) target.Remove(pair.Key);
            else target[pair.Key] = pair.Value;
        }
    }

    internal static void Join(PhotonPlayer p)
    {
        if (serverRoom == null) serverRoom = new Room();
        p.ID = nextActor++;
        players.Add(p);
        if (masterId == 0) masterId = p.ID;
    }

    /// <summary>A player leaves the room: the master passes to the lowest actor left, the leaver's
    /// instantiated objects go, it leaves the list, then OnPhotonPlayerDisconnected (PUN's order).</summary>
    internal static void Leave(PhotonPlayer p)
    {
        if (!players.Contains(p)) return;
        bool notify = inRoom && p != local;
        var left = players.Where(o => o != p).ToList();
        if (masterId == p.ID)
        {
            masterId = left.Count > 0 ? left.Min(o => o.ID) : 0;
            if (notify && masterId != 0) Host.SendToAll("OnMasterClientSwitched", PhotonPlayer.Find(masterId));
        }
        foreach (var pair in instantiated.ToArray())
            if (pair.Value == p.ID || p == local)
            {
                instantiated.Remove(pair.Key);
                UnityEngine.Object.Destroy(pair.Key);
            }
        players.Remove(p);
        if (players.Count == 0) serverRoom = null;
        if (notify) Host.SendToAll("OnPhotonPlayerDisconnected", p);
    }

    static void LocalLeave()
    {
        if (!players.Contains(local)) return;
        Leave(local);
        lastSubId.Clear();
        manualIds.Clear();
        local.ID = -1;
    }

    static int NewViewId(int owner)
    {
        lastSubId.TryGetValue(owner, out int sub);
        for (int i = 1; i < 1000; i++)
        {
            sub = sub % 999 + 1;
            int id = owner * 1000 + sub;
            if (FindView(id) == null && !manualIds.Contains(id))
            {
                lastSubId[owner] = sub;
                return id;
            }
        }
        throw new InvalidOperationException("AllocateViewID() failed. User " + owner + " is out of subIds, as all viewIDs are used.");
    }

    internal static PhotonView FindView(int id)
    {
        return views.TryGetValue(id, out var v) && v != null ? v : null;
    }

    /// <summary>Clones a prefab registered with Resources.Register: its views get new ids and owner
    /// before the clone wakes (isLocal is right in Awake), then OnPhotonInstantiate goes to its root.</summary>
    internal static GameObject Spawn(PhotonPlayer creator, string prefabName, Vector3 position, Quaternion rotation, bool sceneObject)
    {
        var prefab = Resources.Load(prefabName, typeof(GameObject)) as GameObject;
        if (prefab == null)
        {
            Debug.LogError("Instantiate " + prefabName + ": no such prefab is registered.");
            return null;
        }
        var prefabViews = prefab.GetComponentsInChildren<PhotonView>(true);
        if (prefabViews.Length == 0)
        {
            Debug.LogError("Instantiate " + prefabName + ": the prefab has no PhotonView.");
            return null;
        }
        int owner = sceneObject ? 0 : creator.ID;
        var saved = prefabViews.Select(v => (v.viewIdField, v.ownerId)).ToArray();
        foreach (var v in prefabViews)
        {
            v.viewIdField = NewViewId(owner);
            v.ownerId = owner;
            views[v.viewIdField] = v;
        }
        var go = UnityEngine.Object.Instantiate(prefab, position, rotation);
        for (int i = 0; i < prefabViews.Length; i++)
        {
            views.Remove(prefabViews[i].viewIdField);
            (prefabViews[i].viewIdField, prefabViews[i].ownerId) = saved[i];
        }
        foreach (var v in go.GetComponentsInChildren<PhotonView>(true)) views[v.viewID] = v;
        instantiated[go] = owner;
        var info = new PhotonMessageInfo(creator, ServerTimestamp, null);
        foreach (var mb in go.GetComponents<MonoBehaviour>()) Host.Send(mb, "OnPhotonInstantiate", info);
        return go;
    }
}

namespace ExitGames.Client.Photon
{
    /// <summary>Photon's Hashtable: a missing key reads null.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { return TryGetValue(key, out var value) ? value : null; }
            set { base[key] = value; }
        }
    }
}
