// The other devices: another player's device for LAN and online play, and the sender of push messages. They
// hold no game rules: each command sends what that device's client would send, through the stand-ins, and
// the local game does the rest.
using System;
using System.Globalization;
using System.Linq;
using Firebase.Messaging;
using Ixnenor.MazeMilitia.Gameplaycode;
using Prototype.NetworkLobby;
using UnityEngine;
using UnityEngine.Networking;

public static class Devices
{
    public const string Usage = "device lan-host NAME MODE MAZE JOINED AVAILABLE | device lan-play | device lan-join NAME | device join NAME [USERID]"
        + " | device room NAME MODE MAZE [public] | device spawn | device pose X Y Z YAW | device weapon ID LEVEL | device fire"
        + " | device health VALUE | device propack true|false | device outfit ID | device play | device start | device hit COUNT"
        + " | device team TeamRed|TeamBlue | device push KEY=VALUE...";

    // the other player last joined: its Photon player, or its LAN connection to the local host
    static PhotonPlayer other;
    static NetworkConnection otherConnection;

    public static void Run(string argument)
    {
        string[] w = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (w.Length == 0 ? "" : w[0])
        {
            case "lan-host":
                HostLan(w[1], w[2], w[3], int.Parse(w[4]), int.Parse(w[5]));
                break;
            case "lan-play":
                PlayLan();
                break;
            case "lan-join":
                JoinLan(w[1]);
                break;
            case "join":
                other = PhotonNetwork.AddRemotePlayer(w[1], w.Length > 2 ? w[2] : null);
                break;
            case "room":
                AddRoom(w[1], w[2], w[3], w.Length > 4 && w[4] == "public");
                break;
            case "spawn":
                Spawn();
                break;
            case "pose":
                Pose(new Vector3(Number(w[1]), Number(w[2]), Number(w[3])), Number(w[4]));
                break;
            case "weapon":
                Send("OnWeaponChangedListener", "CmdSendWeaponChanged", byte.Parse(w[1]), byte.Parse(w[2]));
                break;
            case "fire":
                Send("OnWeaponFire", "CmdSendWeaponFire");
                break;
            case "health":
                Send("SetHealth", "CmdSyncPlayerHealth", Number(w[1]));
                break;
            case "propack":
                Send("ReceivePropackStatus", "CmdSendpropackStatus", bool.Parse(w[1]));
                break;
            case "outfit":
                Send("ReceivePlayerAvatarId", "CmdSendPlayerAvatarId", byte.Parse(w[1]));
                break;
            case "play":
                Play();
                break;
            case "start":
                StartMatch();
                break;
            case "hit":
                Send("OnReceiveBulletHit", "CmdSendBulletHit", GameManager.Instance.LocalPlayer.playerId.Id, byte.Parse(w[1]));
                break;
            case "team":
                Other().SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "team", w[1] } });
                break;
            case "push":
                FirebaseMessaging.DeliverMessage(w.Skip(1).Select(p => p.Split('=', 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : ""));
                break;
            default:
                Console.WriteLine("commands: " + Usage);
                return;
        }
        EngineLoop.Step();
    }

    // Another device hosts a LAN game: its server (its lobby with its player NAME, and the maze's scene to play)
    // listens on the lobby's port at an address of its own, and its discovery broadcasts the game's data from there.
    // Its lobby hook names each player in the maze from its lobby name (a SyncVar whose hook runs on this client).
    public static NetworkDiscovery HostLan(string name, string mode, string maze, int joined, int available)
    {
        RemoteLobbyServer server = new RemoteLobbyServer(name, joined + available, maze + "Lan");
        server.sceneLoadedForPlayer = (lobbyPlayer, gamePlayer) => gamePlayer.GetComponent<NetworkIdentity>().ReceiveFromServer("SetReceivedPlayerName", ((LobbyPlayer)lobbyPlayer).playerName);
        NetworkDiscovery broadcast = new GameObject("OtherDevice").AddComponent<NetworkDiscovery>();
        broadcast.address = server.address;
        broadcast.broadcastData = new BroadcastData
        {
            gameName = name, maxPlayers = joined + available, gameMode = mode, mazeName = maze,
            availablePlayerCount = available, joinedPlayerCount = joined
        }.SerializeBroadcastData();
        broadcast.Initialize();
        broadcast.StartAsServer();
        return broadcast;
    }

    // The Play of the other device whose game the local player joined: its game player prefab made ready for LAN as
    // its game makes it, and its player ready; its match starts once every player in its lobby is.
    public static void PlayLan()
    {
        RemoteLobbyServer server = RemoteLobbyServer.At(LobbyManager.s_Singleton.networkAddress, LobbyManager.s_Singleton.networkPort);
        (server ?? throw new InvalidOperationException("the local player joined no other device's LAN game")).Play(PrefabManager.Instance.GetLanPlayerPrefab().gameObject);
    }

    // Another device joins the local LAN host: its client connects and gets its lobby player, names it and is ready.
    public static void JoinLan(string name)
    {
        LobbyManager lobby = LobbyManager.s_Singleton;
        otherConnection = lobby.AcceptRemoteClient(NetworkDiscovery.localAddress);
        if (otherConnection == null)
        {
            throw new InvalidOperationException("the local LAN host turned the device away");
        }
        LobbyPlayer player = (LobbyPlayer)lobby.lobbySlots.First(p => p != null && p.connectionToClient == otherConnection);
        player.CmdNameChanged(name);
        lobby.ReceiveReadyToBegin(otherConnection, true);
    }

    // Another player's room, made as its game makes one: private (joined by invitation) or public (found by Join),
    // with its game's start data and round time, no round played and its game not started.
    public static Room AddRoom(string name, string mode, string maze, bool visible)
    {
        GameStartData data = new GameStartData { MazeName = maze };
        return PhotonNetwork.AddRemoteRoom(name, new RoomOptions
        {
            MaxPlayers = com.ixnenor.mazemilitia.NetworkManager.Instance.MaxPlayersPerRoom,
            IsVisible = visible,
            CustomRoomPropertiesForLobby = new[] { "gm" },
            CustomRoomProperties = new ExitGames.Client.Photon.Hashtable
            {
                { "gm", mode }, { "maxsp", "true" }, { "RT", data.RoundTime * 60 }, { "RP", 0 }, { "IGS", false }, { "MPR", false },
                { "maze", maze }, { "GSD", data.SerializeGameStartData() }
            }
        }, "Friend");
    }

    // The other player's client spawns its avatar everywhere (its PhotonPlayerInstantiation's RPC).
    public static PlayerManager Spawn()
    {
        PhotonPlayer owner = Other();
        int viewId = owner.ID * 1000 + 1;
        PhotonPlayerInstantiation.Instance.photonView.ReceiveRPC(owner, "SpawnOnNetwork", Vector3.zero, Quaternion.identity, viewId, owner.NickName, owner);
        return PhotonView.Find(viewId).GetComponent<PlayerManager>();
    }

    // The other player, master of its room, presses Play in its waiting room: the room's master-ready property.
    static void Play()
    {
        Master();
        PhotonNetwork.room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "MPR", true } });
    }

    // The other device's match manager starts the match once the players are in it (the master's client online,
    // the server of the device hosting on the LAN): online it names each player, on the LAN it sends each player's
    // spawn point; it sends the game start, online it marks the room's game as started, and its round clock runs
    // from the room's round time (the device's game data on the LAN).
    static void StartMatch()
    {
        PlayerManager[] players = UnityEngine.Object.FindObjectsOfType<PlayerManager>();
        for (int i = 0; i < players.Length; i++)
        {
            PhotonView view = players[i].GetComponent<PhotonView>();
            if (PhotonNetwork.inRoom)
            {
                view.ReceiveRPC(Master(), "SetReceivedPlayerName", view.owner.NickName);
            }
            else
            {
                SendFromMatch("RpcSetPlayersPositionMethod", "RpcSetPlayersPositionMethod", players[i].playerId.Id, i);
            }
        }
        SendFromMatch("RpcStartGameMethod", "RpcStartGameMethod");
        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "IGS", true } });
        }
        new GameObject("OtherDeviceRoundClock").AddComponent<DeviceRoundClock>().seconds =
            PhotonNetwork.inRoom ? (int)PhotonNetwork.room.CustomProperties["RT"] : new GameStartData().RoundTime * 60;
    }

    // What the other device's match manager sends: the master's RPC online, its server's Rpc on the LAN.
    public static void SendFromMatch(string rpc, string lanRpc, params object[] values)
    {
        if (PhotonNetwork.inRoom)
        {
            UnityEngine.Object.FindObjectOfType<GameManagerPhoton>().photonView.ReceiveRPC(Master(), rpc, values);
        }
        else
        {
            UnityEngine.Object.FindObjectOfType<GameManagerUnet>().GetComponent<NetworkIdentity>().ReceiveFromServer(lanRpc, values);
        }
    }

    // The other player's client streams its position and yaw.
    public static void Pose(Vector3 position, float yaw)
    {
        if (PhotonNetwork.inRoom)
        {
            Copy.GetComponent<PhotonView>().ReceiveStream(Other(), position, yaw);
        }
        else
        {
            Send("SetTargetTransformData", "CmdSyncTransformPositionRotationCompressed", position, yaw);
        }
    }

    // An update of the other player's client: its RPC online, its command on the LAN host; where the other device
    // hosts, what its server sends on to this client, which runs there the handler the RPC names.
    public static void Send(string rpc, string command, params object[] values)
    {
        if (PhotonNetwork.inRoom)
        {
            Copy.GetComponent<PhotonView>().ReceiveRPC(Other(), rpc, values);
        }
        else if (NetworkServer.active)
        {
            Copy.GetComponent<NetworkIdentity>().ReceiveCommand(command, values);
        }
        else
        {
            Copy.GetComponent<NetworkIdentity>().ReceiveFromServer(rpc, values);
        }
    }

    // The other player's copy in the match (for show: Devices.Copy.MEMBER...).
    public static PlayerManager Copy
    {
        get
        {
            PlayerManager copy = UnityEngine.Object.FindObjectsOfType<PlayerManager>().FirstOrDefault(p => PhotonNetwork.inRoom
                ? p.GetComponent<PhotonView>().owner == Other()
                : NetworkServer.active ? otherConnection != null && p.GetComponent<NetworkIdentity>().connectionToClient == otherConnection
                : p.GetComponent<NetworkIdentity>() is NetworkIdentity identity && identity.isClient && !identity.isLocalPlayer);
            return copy ?? throw new InvalidOperationException("the other player has no copy in the match");
        }
    }

    // The other player in the room: the last one joined, else the first other.
    static PhotonPlayer Other()
    {
        PhotonPlayer[] others = PhotonNetwork.playerList.Where(p => !p.IsLocal).ToArray();
        return others.Contains(other) ? other : others.FirstOrDefault() ?? throw new InvalidOperationException("no other player in the room");
    }

    // The other player that is the room's master client.
    static PhotonPlayer Master()
    {
        return PhotonNetwork.playerList.FirstOrDefault(p => !p.IsLocal && p.IsMasterClient) ?? throw new InvalidOperationException("no other player is the room's master client");
    }

    static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }
}

// The other device's round timer, once it has started the match: each second it sends the time left as its game does
// (online also as the room's round time property), until the time is up or the match is gone.
public class DeviceRoundClock : MonoBehaviour
{
    public int seconds;
    float _elapsed;

    void Update()
    {
        _elapsed += Time.deltaTime;
        if (_elapsed < 1f)
        {
            return;
        }
        _elapsed -= 1f;
        if (seconds <= 0 || (PhotonNetwork.inRoom ? (UnityEngine.Object)FindObjectOfType<GameManagerPhoton>() : FindObjectOfType<GameManagerUnet>()) == null)
        {
            Destroy(gameObject);
            return;
        }
        seconds--;
        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "RT", seconds } });
        }
        Devices.SendFromMatch("SendRemainingTimeMethod", "RpcSendRemainingTimeMethod", seconds);
    }
}
