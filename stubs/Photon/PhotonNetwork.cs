// Stand-in for Photon PUN 1.x: PhotonNetwork, one process's client and its in-memory rooms; callbacks go out next frame
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonNetwork
{
    private const float SerializeInterval = 0.1f;
    private static readonly List<Action> s_Pending = new List<Action>();
    private static readonly Dictionary<string, Room> s_Rooms = new Dictionary<string, Room>();
    private static ClientState s_State = ClientState.PeerCreated;
    private static PhotonHandler s_Handler;
    private static int s_LastViewNumber;
    private static float s_NextSerialize;

    public static bool autoJoinLobby = true;
    public static bool automaticallySyncScene;
    public static HashSet<GameObject> SendMonoMessageTargets;

    // Stand-in only: what this client sent the others, for the host's show: its latest RPCs ("viewID Method(args)")
    // and each of its views' latest serialized stream.
    public static readonly List<string> sentRpcs = new List<string>();
    public static readonly Dictionary<int, string> sentStreams = new Dictionary<int, string>();

    // Stand-in only: false makes connecting fail and drops a live connection on the next frame.
    public static bool ServerReachable = true;

    public static AuthenticationValues AuthValues { get; set; }
    public static List<FriendInfo> Friends { get; private set; }
    public static PhotonPlayer player { get; private set; } = new PhotonPlayer(true, -1, "");
    public static Room room { get; private set; }

    public static ClientState connectionStateDetailed
    {
        get { return s_State; }
    }

    public static bool connected
    {
        get { return s_State != ClientState.PeerCreated && s_State != ClientState.Disconnected && s_State != ClientState.ConnectingToMasterserver && s_State != ClientState.Disconnecting; }
    }

    public static bool insideLobby
    {
        get { return s_State == ClientState.JoinedLobby; }
    }

    public static bool inRoom
    {
        get { return s_State == ClientState.Joined && room != null; }
    }

    public static bool isMasterClient
    {
        get { return inRoom && room.masterClientId == player.ID; }
    }

    public static string playerName
    {
        get { return player.NickName; }
        set { player.NickName = value; }
    }

    public static PhotonPlayer[] playerList
    {
        get { return room == null ? new PhotonPlayer[0] : room.players.OrderBy(p => p.ID).ToArray(); }
    }

    internal static double ServerTime
    {
        // Reads this process's own clock, whereas PUN's PhotonNetwork.time is the Photon server's
        // time, shared by every client in a room.
        get { return Time.realtimeSinceStartup; }
    }

    private static bool OnMaster
    {
        get { return s_State == ClientState.ConnectedToMaster || s_State == ClientState.JoinedLobby; }
    }

    /// <summary>
    /// Both arguments are ignored here, so no regional server is picked and clients of any
    /// gameVersion meet, whereas PUN keeps players of different game versions apart.
    /// </summary>
    public static bool ConnectToRegion(CloudRegionCode region, string gameVersion)
    {
        if (s_State != ClientState.PeerCreated && s_State != ClientState.Disconnected)
        {
            Debug.LogWarning("ConnectToRegion() failed: the client is already connected or connecting (" + s_State + ").");
            return false;
        }
        s_State = ClientState.ConnectingToMasterserver;
        Enqueue(() =>
        {
            if (s_State != ClientState.ConnectingToMasterserver) return;
            if (!ServerReachable)
            {
                s_State = ClientState.Disconnected;
                SendCallback("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
                return;
            }
            player.UserId = AuthValues != null && !string.IsNullOrEmpty(AuthValues.UserId) ? AuthValues.UserId : Guid.NewGuid().ToString();
            SendCallback("OnConnectedToPhoton");
            EnterMaster();
        });
        return true;
    }

    public static void Disconnect()
    {
        if (s_State == ClientState.PeerCreated || s_State == ClientState.Disconnected) return;
        s_State = ClientState.Disconnecting;
        Enqueue(() =>
        {
            if (s_State != ClientState.Disconnecting) return;
            LeaveCurrentRoom();
            s_State = ClientState.Disconnected;
            SendCallback("OnDisconnectedFromPhoton");
        });
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!CanUseMaster("CreateRoom")) return false;
        Enqueue(() =>
        {
            if (!OnMaster) return;
            string name = string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName;
            if (s_Rooms.ContainsKey(name))
            {
                SendCallback("OnPhotonCreateRoomFailed", new object[] { (short)32766, "A game with the specified id already exist." });
                return;
            }
            Create(name, roomOptions);
        });
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (!CanUseMaster("JoinRoom")) return false;
        Enqueue(() =>
        {
            if (OnMaster) TryJoin(roomName, "OnPhotonJoinRoomFailed");
        });
        return true;
    }

    /// <summary>
    /// Joins as a newcomer with a fresh actor number, whereas PUN's ReJoinRoom returns the player
    /// to the inactive actor it left behind, which the room keeps for RoomOptions.PlayerTtl.
    /// </summary>
    public static bool ReJoinRoom(string roomName)
    {
        return JoinRoom(roomName);
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!CanUseMaster("JoinOrCreateRoom")) return false;
        Enqueue(() =>
        {
            if (!OnMaster) return;
            if (s_Rooms.ContainsKey(roomName)) TryJoin(roomName, "OnPhotonJoinRoomFailed");
            else Create(roomName, roomOptions);
        });
        return true;
    }

    public static bool JoinRandomRoom()
    {
        return JoinRandomRoom(null, 0);
    }

    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        if (!CanUseMaster("JoinRandomRoom")) return false;
        Enqueue(() =>
        {
            if (!OnMaster) return;
            Room match = s_Rooms.Values.FirstOrDefault(r => r.IsOpen && r.IsVisible && !r.IsFull
                && (expectedMaxPlayers == 0 || r.MaxPlayers == expectedMaxPlayers)
                && RoomInfo.Matches(r.CustomProperties, expectedCustomRoomProperties, r.propertiesListedInLobby));
            if (match == null) SendCallback("OnPhotonRandomJoinFailed", new object[] { (short)32760, "No match found" });
            else Join(match, false);
        });
        return true;
    }

    public static bool LeaveRoom()
    {
        if (!inRoom)
        {
            Debug.LogWarning("LeaveRoom() failed: the client is not in a room.");
            return false;
        }
        s_State = ClientState.Leaving;
        Enqueue(() =>
        {
            if (s_State != ClientState.Leaving) return;
            LeaveCurrentRoom();
            s_State = ClientState.ConnectingToMasterserver;
            SendCallback("OnLeftRoom");
            Enqueue(() =>
            {
                if (s_State == ClientState.ConnectingToMasterserver) EnterMaster();
            });
        });
        return true;
    }

    public static RoomInfo[] GetRoomList()
    {
        return connected ? s_Rooms.Values.Where(r => r.IsVisible).ToArray<RoomInfo>() : new RoomInfo[0];
    }

    public static bool FindFriends(string[] friendsToFind)
    {
        if (!CanUseMaster("FindFriends") || friendsToFind == null) return false;
        Enqueue(() =>
        {
            var known = new List<PhotonPlayer> { player };
            foreach (Room r in s_Rooms.Values) known.AddRange(r.players.Where(p => !p.IsLocal));
            Friends = friendsToFind.Select(id =>
            {
                PhotonPlayer p = known.FirstOrDefault(k => k.UserId == id && (!k.IsLocal || connected));
                Room r = p == null ? null : s_Rooms.Values.FirstOrDefault(x => x.players.Contains(p));
                return new FriendInfo { Name = id, IsOnline = p != null, Room = r == null ? "" : r.Name };
            }).ToList();
            SendCallback("OnUpdatedFriendList");
        });
        return true;
    }

    public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
    {
        if (!inRoom || masterClientPlayer == null || !room.players.Contains(masterClientPlayer)) return false;
        Room target = room;
        Enqueue(() =>
        {
            if (room != target || !target.players.Contains(masterClientPlayer) || target.masterClientId == masterClientPlayer.ID) return;
            target.masterClientId = masterClientPlayer.ID;
            SendCallback("OnMasterClientSwitched", masterClientPlayer);
        });
        return true;
    }

    public static int AllocateViewID()
    {
        int owner = Math.Max(player.ID, 0);
        for (int n = s_LastViewNumber + 1; n < PhotonView.MaxViewIds; n++)
        {
            int id = owner * PhotonView.MaxViewIds + n;
            if (PhotonView.Find(id) != null) continue;
            s_LastViewNumber = n;
            return id;
        }
        throw new Exception("AllocateViewID() failed. User " + owner + " is out of view IDs.");
    }

    public static void CacheSendMonoMessageTargets(Type type)
    {
        SendMonoMessageTargets = new HashSet<GameObject>(UnityEngine.Object.FindObjectsOfType(type ?? typeof(MonoBehaviour)).OfType<Component>().Select(c => c.gameObject));
    }

    // Stand-in only: another client's player joins the current room (OnPhotonPlayerConnected next frame).
    public static PhotonPlayer AddRemotePlayer(string nickName, string userId = null)
    {
        if (!inRoom) throw new InvalidOperationException("AddRemotePlayer needs the local player in a room.");
        PhotonPlayer other = new PhotonPlayer(false, room.nextActorId++, nickName) { UserId = userId ?? Guid.NewGuid().ToString() };
        room.players.Add(other);
        Enqueue(() => SendCallback("OnPhotonPlayerConnected", other));
        return other;
    }

    // Stand-in only: another client's player leaves the current room; the master client passes on if it was that player.
    public static void RemoveRemotePlayer(PhotonPlayer other)
    {
        if (!inRoom || other == null || other.IsLocal || !room.players.Remove(other)) return;
        room.buffer.RemoveAll(b => b.sender == other);
        bool wasMaster = room.masterClientId == other.ID;
        if (wasMaster) room.masterClientId = room.players.Min(p => p.ID);
        PhotonPlayer newMaster = wasMaster ? room.players.First(p => p.ID == room.masterClientId) : null;
        Enqueue(() =>
        {
            SendCallback("OnPhotonPlayerDisconnected", other);
            if (newMaster != null) SendCallback("OnMasterClientSwitched", newMaster);
        });
    }

    // Stand-in only: a room that another client created (its master is a remote player), for joining and random matching.
    public static Room AddRemoteRoom(string roomName, RoomOptions roomOptions, string masterNickName)
    {
        Room created = new Room(roomName, roomOptions);
        PhotonPlayer master = new PhotonPlayer(false, created.nextActorId++, masterNickName) { UserId = Guid.NewGuid().ToString() };
        created.players.Add(master);
        created.masterClientId = master.ID;
        s_Rooms[roomName] = created;
        if (insideLobby) Enqueue(() => SendCallback("OnReceivedRoomListUpdate"));
        return created;
    }

    // Stand-in only: forgets every room, player and pending callback (tests call it with EngineLoop.Reset).
    public static void ResetStandIn()
    {
        s_Pending.Clear();
        s_Rooms.Clear();
        PhotonView.views.Clear();
        s_State = ClientState.PeerCreated;
        s_Handler = null;
        s_LastViewNumber = 0;
        room = null;
        player = new PhotonPlayer(true, -1, "");
        Friends = null;
        AuthValues = null;
        SendMonoMessageTargets = null;
        sentRpcs.Clear();
        sentStreams.Clear();
        autoJoinLobby = true;
        automaticallySyncScene = false;
        ServerReachable = true;
    }

    internal static void LogSent(string rpc)
    {
        sentRpcs.Add(rpc);
        if (sentRpcs.Count > 20) sentRpcs.RemoveAt(0);
    }

    internal static void Enqueue(Action action)
    {
        EnsureHandler();
        s_Pending.Add(action);
    }

    internal static void EnsureHandler()
    {
        if (s_Handler != null) return;
        var go = new GameObject("PhotonMono");
        go.hideFlags = HideFlags.HideAndDontSave;
        s_Handler = go.AddComponent<PhotonHandler>();
        UnityEngine.Object.DontDestroyOnLoad(go);
    }

    internal static void SendCallback(string methodName, object parameter = null)
    {
        IEnumerable<GameObject> targets = SendMonoMessageTargets != null
            ? SendMonoMessageTargets.ToArray()
            : UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Select(b => b.gameObject).Distinct().ToArray();
        foreach (GameObject go in targets)
        {
            if (go != null) go.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
        }
    }

    internal static void Tick()
    {
        if (s_Pending.Count > 0)
        {
            Action[] due = s_Pending.ToArray();
            s_Pending.Clear();
            foreach (Action action in due) action();
        }
        if (!ServerReachable && connected)
        {
            LeaveCurrentRoom();
            s_State = ClientState.Disconnected;
            SendCallback("OnConnectionFail", DisconnectCause.DisconnectByServerTimeout);
            SendCallback("OnDisconnectedFromPhoton");
        }
        float now = Time.realtimeSinceStartup;
        if (inRoom && (now >= s_NextSerialize || s_NextSerialize - now > SerializeInterval))
        {
            s_NextSerialize = now + SerializeInterval;
            foreach (PhotonView view in PhotonView.views.ToArray())
            {
                if (view != null) view.Serialize();
            }
        }
    }

    private static bool CanUseMaster(string operation)
    {
        if (OnMaster) return true;
        Debug.LogError(operation + "() failed: the client is not on the master server or in the lobby (" + s_State + ").");
        return false;
    }

    private static void EnterMaster()
    {
        s_State = ClientState.ConnectedToMaster;
        if (!autoJoinLobby)
        {
            SendCallback("OnConnectedToMaster");
            return;
        }
        s_State = ClientState.JoinedLobby;
        SendCallback("OnJoinedLobby");
        SendCallback("OnReceivedRoomListUpdate");
    }

    private static void Create(string roomName, RoomOptions roomOptions)
    {
        Room created = new Room(roomName, roomOptions);
        s_Rooms.Add(roomName, created);
        Join(created, true);
    }

    private static void TryJoin(string roomName, string failCallback)
    {
        Room target;
        if (roomName == null || !s_Rooms.TryGetValue(roomName, out target))
        {
            SendCallback(failCallback, new object[] { (short)32758, "Game does not exist" });
        }
        else if (!target.IsOpen)
        {
            SendCallback(failCallback, new object[] { (short)32764, "Game closed" });
        }
        else if (target.IsFull)
        {
            SendCallback(failCallback, new object[] { (short)32765, "Game full" });
        }
        else
        {
            Join(target, false);
        }
    }

    private static void Join(Room target, bool created)
    {
        player.ID = target.nextActorId++;
        target.players.Add(player);
        if (created) target.masterClientId = player.ID;
        room = target;
        s_State = ClientState.Joined;
        s_LastViewNumber = 0;
        if (created) SendCallback("OnCreatedRoom");
        SendCallback("OnJoinedRoom");
        foreach (PhotonView.BufferedRpc rpc in target.buffer.ToArray())
        {
            PhotonView view = PhotonView.Find(rpc.viewId);
            if (view != null) view.ExecuteRpc(rpc.methodName, rpc.parameters, rpc.sender);
        }
    }

    private static void LeaveCurrentRoom()
    {
        if (room == null) return;
        Room left = room;
        left.players.Remove(player);
        left.buffer.RemoveAll(b => b.sender == player);
        // An empty room goes at once because RoomOptions.EmptyRoomTtl is ignored, whereas on
        // Photon's servers that setting keeps an empty room alive for that many milliseconds.
        if (left.players.Count == 0) s_Rooms.Remove(left.Name);
        else if (left.masterClientId == player.ID) left.masterClientId = left.players.Min(p => p.ID);
        room = null;
        player.ID = -1;
    }

    private sealed class PhotonHandler : MonoBehaviour
    {
        private void Update()
        {
            Tick();
        }

        private void OnDestroy()
        {
            if (s_Handler == this) s_Handler = null;
        }
    }
}
