// Stand-in for Photon PUN 1.x: players, rooms, room options, lobby, friends, authentication and the enums the game uses
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

public enum ClientState { PeerCreated, ConnectingToMasterserver, ConnectedToMaster, JoinedLobby, Joining, Joined, Leaving, Disconnecting, Disconnected }

/// <summary>
/// Holds only some of PUN's cloud region codes, and the ones kept use PUN's numbering.
/// </summary>
public enum CloudRegionCode { eu = 0, us = 1, asia = 2, none = 4 }

public enum DisconnectCause { ExceptionOnConnect, DisconnectByServerTimeout }

/// <summary>
/// PUN lists further providers, such as Steam, among these values.
/// </summary>
public enum CustomAuthenticationType : byte { Custom = 0, Facebook = 2, None = byte.MaxValue }

public class AuthenticationValues
{
    public CustomAuthenticationType AuthType = CustomAuthenticationType.None;
    public string UserId;
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}

public class FriendInfo
{
    public string Name { get; internal set; }
    public bool IsOnline { get; internal set; }
    public string Room { get; internal set; }
    public bool IsInRoom
    {
        get { return IsOnline && !string.IsNullOrEmpty(Room); }
    }
}

public class RoomOptions
{
    public byte MaxPlayers;
    public bool IsVisible = true;
    public bool IsOpen = true;
    public int PlayerTtl;
    public int EmptyRoomTtl;
    public Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby = new string[0];
}

public class PhotonPlayer
{
    internal PhotonPlayer(bool isLocal, int actorId, string nickName)
    {
        IsLocal = isLocal;
        ID = actorId;
        NickName = nickName;
        CustomProperties = new Hashtable();
    }

    public int ID { get; internal set; }
    public string NickName { get; set; }
    public string UserId { get; internal set; }
    public bool IsLocal { get; private set; }
    public Hashtable CustomProperties { get; private set; }

    public string name
    {
        get { return NickName; }
        set { NickName = value; }
    }

    public Hashtable customProperties
    {
        get { return CustomProperties; }
    }

    public bool IsMasterClient
    {
        get
        {
            Room room = PhotonNetwork.room;
            return room != null && room.masterClientId == ID && room.players.Contains(this);
        }
    }

    public override string ToString()
    {
        return "#" + ID.ToString("00") + " '" + NickName + "'";
    }

    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        if (propertiesToSet == null || !RoomInfo.Matches(CustomProperties, expectedValues)) return;
        Hashtable changed = RoomInfo.Merge(CustomProperties, propertiesToSet);
        Room room = PhotonNetwork.room;
        if (room != null && room.players.Contains(this))
        {
            PhotonNetwork.Enqueue(() => PhotonNetwork.SendCallback("OnPhotonPlayerPropertiesChanged", new object[] { this, changed }));
        }
    }
}

public class RoomInfo
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal readonly List<PhotonView.BufferedRpc> buffer = new List<PhotonView.BufferedRpc>();
    internal readonly string[] propertiesListedInLobby;
    internal int masterClientId;
    internal int nextActorId = 1;
    protected byte maxPlayers;
    protected bool isOpen, isVisible;

    internal RoomInfo(string roomName, RoomOptions options)
    {
        options = options ?? new RoomOptions();
        Name = roomName;
        maxPlayers = options.MaxPlayers;
        isOpen = options.IsOpen;
        isVisible = options.IsVisible;
        propertiesListedInLobby = options.CustomRoomPropertiesForLobby ?? new string[0];
        CustomProperties = new Hashtable();
        if (options.CustomRoomProperties != null) Merge(CustomProperties, options.CustomRoomProperties);
    }

    public string Name { get; private set; }
    public Hashtable CustomProperties { get; private set; }

    public int PlayerCount
    {
        get { return players.Count; }
    }

    public byte MaxPlayers
    {
        get { return maxPlayers; }
    }

    public bool IsOpen
    {
        get { return isOpen; }
    }

    public bool IsVisible
    {
        get { return isVisible; }
    }

    internal bool IsFull
    {
        get { return maxPlayers > 0 && players.Count >= maxPlayers; }
    }

    internal static bool Matches(Hashtable actual, Hashtable expected, string[] allowedKeys = null)
    {
        if (expected == null) return true;
        foreach (KeyValuePair<object, object> pair in expected)
        {
            if (allowedKeys != null && !allowedKeys.Contains(pair.Key)) return false;
            if (!actual.ContainsKey(pair.Key) || !Equals(actual[pair.Key], pair.Value)) return false;
        }
        return true;
    }

    internal static Hashtable Merge(Hashtable target, Hashtable source)
    {
        Hashtable changed = new Hashtable();
        foreach (KeyValuePair<object, object> pair in source.ToArray())
        {
            changed[pair.Key] = pair.Value;
        }
        foreach (KeyValuePair<object, object> pair in changed)
        {
            if (pair.Value == null) target.Remove(pair.Key);
            else target[pair.Key] = pair.Value;
        }
        return changed;
    }
}

public class Room : RoomInfo
{
    internal Room(string roomName, RoomOptions options) : base(roomName, options)
    {
    }

    /// <summary>
    /// These setters write the field at once, for any room and with no callback, whereas in PUN
    /// they act only on the room the client is in and go through the server so the other clients
    /// see the change.
    /// </summary>
    public new byte MaxPlayers
    {
        get { return maxPlayers; }
        set { maxPlayers = value; }
    }

    public new bool IsOpen
    {
        get { return isOpen; }
        set { isOpen = value; }
    }

    public new bool IsVisible
    {
        get { return isVisible; }
        set { isVisible = value; }
    }

    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        if (propertiesToSet == null || !Matches(CustomProperties, expectedValues)) return;
        Hashtable changed = Merge(CustomProperties, propertiesToSet);
        if (PhotonNetwork.room == this)
        {
            PhotonNetwork.Enqueue(() => PhotonNetwork.SendCallback("OnPhotonCustomRoomPropertiesChanged", changed));
        }
    }
}
