using System.IO;
using System.Linq;
using com.ixnenor.mazemilitia;
using Ixnenor.MazeMilitia.Gameplaycode;
using torrelio.ui.mazemilitia;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Application = UnityEngine.Application;
using GameManager = Ixnenor.MazeMilitia.Gameplaycode.GameManager;
using UIManager = com.ixnenor.mazemilitia.UIManager;

// A match between players: the remote player is a second copy of the player prefab, driven by the RPCs
// and serialized streams its owner's client sends.
public class SyncTests : GameTest
{
    // The host of a private room: a friend joins, Play; the online maze is loaded and the host's player spawned.
    static PhotonPlayer HostMatch()
    {
        OnlineTests.GoOnline();
        UIManager.Instance.online_CreateJoinPanel.OnPrivateButtonClicked();
        EngineLoop.RunSeconds(1f);
        UIManager.Instance.online_ModeSelectPanel.OnClickNextButton();
        EngineLoop.RunSeconds(1f);
        UIManager.Instance.online_GameDataSetPanel.OnCreateButtonClicked();
        EngineLoop.RunSeconds(2f);
        PhotonPlayer friend = PhotonNetwork.AddRemotePlayer("Friend Two", "100002");
        EngineLoop.RunSeconds(3f);
        UIManager.Instance.online_playerListPanel.OnPlayButtonClicked();
        EngineLoop.RunSeconds(10f);
        return friend;
    }

    // The other player's client spawns its avatar everywhere.
    static PlayerManager Spawn()
    {
        PlayerManager copy = Devices.Spawn();
        EngineLoop.RunSeconds(1f);
        return copy;
    }

    static PlayerManager Local()
    {
        return Object.FindObjectsOfType<PlayerManager>().Single(p => p.GetComponent<PhotonView>().isMine);
    }

    [Fact]
    public void RemotePlayersCopyFollowsItsMovesAndWeaponEvents()
    {
        PhotonPlayer friend = HostMatch();
        PlayerManager remote = Spawn();
        EngineLoop.RunSeconds(6f);
        Assert.False(remote.GetComponent<PhotonView>().isMine);
        Assert.Equal("Friend Two", remote.playerId.PlayerName);
        Assert.Same(remote, GameManager.Instance.GetPlayerOfId(remote.playerId.Id));
        // the master has marked the room's game as started
        Assert.True(PhotonPropertiesHelper.GetGameStartProperty());

        // the owner streams its position and yaw; the copy eases there
        Devices.Pose(new Vector3(5f, 0f, 5f), 90f);
        EngineLoop.RunSeconds(2f);
        Assert.True(Vector3.Distance(new Vector3(5f, 0f, 5f), remote.transform.position) < 0.01f);
        Assert.Equal(90f, remote.transform.eulerAngles.y, 1);

        // its walk blend reaches the copy's animator
        PhotonView view = remote.GetComponent<PhotonView>();
        view.ReceiveRPC(friend, "SetReceivedAnimationParameterValues", 0.25f, 1f);
        Assert.Equal(1f, remote.animationController.CurrentAnimator.GetFloat("ver"));
        Assert.Equal(0.25f, remote.animationController.CurrentAnimator.GetFloat("hor"));

        // the owner switches to the AKM, fires once and reloads: the copy's gun follows, the local one stays
        string localWeapon = Local().weaponManager.currentWeapon.weaponName;
        view.ReceiveRPC(friend, "OnWeaponChangedListener", (byte)7, (byte)0);
        EngineLoop.RunSeconds(1f);
        WeaponCommonProperties akm = remote.weaponManager.currentWeapon;
        Assert.Equal("AKM", akm.weaponName);
        Assert.True(akm.gameObject.activeInHierarchy);
        Assert.Equal(localWeapon, Local().weaponManager.currentWeapon.weaponName);
        int clip = akm.CurrentAmmo;
        view.ReceiveRPC(friend, "OnWeaponFire");
        EngineLoop.RunSeconds(1f);
        Assert.Equal(clip - 1, akm.CurrentAmmo);
        view.ReceiveRPC(friend, "OnWeaponReload");
        EngineLoop.RunSeconds(5f);
        Assert.Equal(clip, akm.CurrentAmmo);
    }

    // The local player streams its own position and yaw to the others.
    [Fact]
    public void LocalPlayerWritesItsPositionAndYaw()
    {
        HostMatch();
        PlayerManager local = Local();
        PhotonStream stream = new PhotonStream(true, null);
        foreach (IPunObservable observed in local.GetComponent<PhotonView>().ObservedComponents.OfType<IPunObservable>())
        {
            observed.OnPhotonSerializeView(stream, new PhotonMessageInfo(PhotonNetwork.player, 0d, local.GetComponent<PhotonView>()));
        }
        Assert.Equal(new object[] { local.transform.position, local.transform.eulerAngles.y }, stream.ToArray());
    }

    // After the freeze time, the remote player's hits on the local player take its health; its fire
    // info (a shot at the local player) plays the shot on the copy and hurts too.
    [Fact]
    public void RemoteHitsDamageTheLocalPlayer()
    {
        PhotonPlayer friend = HostMatch();
        PlayerManager remote = Spawn();
        PhotonView view = remote.GetComponent<PhotonView>();
        view.ReceiveRPC(friend, "OnWeaponChangedListener", (byte)7, (byte)0);
        EngineLoop.RunSeconds(15f);
        PlayerManager local = Local();
        float health = local.playerHealth.Health;

        view.ReceiveRPC(friend, "OnReceiveBulletHit", local.playerId.Id, (byte)2);
        EngineLoop.RunFrames(2);
        float afterHits = local.playerHealth.Health;
        Assert.True(afterHits < health);
        Assert.Equal(100f, remote.playerHealth.Health);

        int clip = remote.weaponManager.currentWeapon.CurrentAmmo;
        view.ReceiveRPC(friend, "OnSendFireInfoListener", local.playerId.Id, (byte)0);
        EngineLoop.RunFrames(2);
        Assert.True(local.playerHealth.Health < afterHits);
        Assert.Equal(clip - 1, remote.weaponManager.currentWeapon.CurrentAmmo);
    }

    // The other player's bullets (its client's bullet-hit RPC) kill the local player: the respawn screen names
    // the killer and lists the death in its kill feed, and the local player comes back after the count-down.
    [Fact]
    public void OtherPlayersHitsKillTheLocalPlayerWhoRespawns()
    {
        HostMatch();
        Spawn();
        Devices.Run("weapon 7 0");
        EngineLoop.RunSeconds(15f);
        PlayerManager local = Local();
        Devices.Run("hit 1");
        Assert.True(local.playerHealth.Health < 100f);
        Devices.Run("hit 20");
        EngineLoop.RunSeconds(1f);
        Assert.False(local.IsAlive());
        Assert.Equal("Friend", MainMenuManager.Instance.inGameRespawn.killerName.text);
        DeadInformation row = MainMenuManager.Instance.inGameRespawn.deadInformationPanelRespawn.containerTransform.GetChild(0).GetComponent<DeadInformation>();
        Assert.Equal(("Friend", "Host"), (row.shooterPlayerNameText.text, row.victimPlayerNameText.text));
        EngineLoop.RunSeconds(17f);
        Assert.True(local.IsAlive());
        Assert.Equal(100f, local.playerHealth.Health);
    }

    // The local player's bullet on the remote player's copy goes out as the bullet-hit RPC with the
    // copy's id (the owner's client takes the damage); the copy only notes its shooter.
    [Fact]
    public void LocalBulletOnRemoteCopyGoesOutAsBulletHit()
    {
        PhotonPlayer friend = HostMatch();
        PlayerManager remote = Spawn();
        remote.GetComponent<PhotonView>().ReceiveRPC(friend, "OnWeaponChangedListener", (byte)7, (byte)0);
        EngineLoop.RunSeconds(15f);
        PlayerManager local = Local();
        raycastfire firer = local.GetComponentsInChildren<raycastfire>(true).First();
        firer.inaccuracy = 0f;
        firer.projectilecount = 1;
        Devices.Pose(local.transform.position + local.transform.forward * 5f, 0f);
        EngineLoop.RunSeconds(2f);

        firer.fire();
        Assert.Equal(local.GetComponent<PhotonView>().viewID + " OnReceiveBulletHit(" + remote.playerId.Id + ", 1)", PhotonNetwork.sentRpcs.Last());
        Assert.Equal(100f, remote.playerHealth.Health);
        Assert.Same(local.gameObject, remote.playerHealth.GetLastAmmoShooter());
    }

    // In a quick-play room, the local player's walk goes out to the others only when it changes by more
    // than the threshold.
    [Fact]
    public void LocalWalkIsSentOnChange()
    {
        PlayerPrefs.SetInt("Tutorial", 1);
        BootToMainMenu();
        MainMenuManager.Instance.OnQuickPlayButtonClicked();
        EngineLoop.RunSeconds(25f);
        foreach (float forward in new[] { 1f, 0.95f, 0.5f })
        {
            CnControls.CnInputManager.SetAxis("CnVertical", forward);
            EngineLoop.RunSeconds(0.5f);
        }
        string sent = Local().GetComponent<PhotonView>().viewID + " SetReceivedAnimationParameterValues(0, ";
        Assert.Equal(new[] { sent + "1)", sent + "0.5)" }, PhotonNetwork.sentRpcs.Where(rpc => rpc.Contains("AnimationParameter")));
    }

    // The round's end, as the match relay delivers it, logs the round-limit event.
    [Fact]
    public void RoundEndIsLogged()
    {
        HostMatch();
        GameManager.Instance.RpcRestartGameReceived();
        EngineLoop.RunFrames(2);
        Assert.Contains(SocialTests.State("firebase.json")["events"], e => (string)e["name"] == "RoundLimitReached");
    }

    // An invited player in the friend's room: the friend (the master) starts, the room's maze loads and
    // the local player spawns itself.
    static PhotonPlayer JoinMatch()
    {
        Room room = OnlineTests.JoinFriendRoom();
        UIManager.Instance.online_playerListPanel.OnPlayButtonClicked();
        EngineLoop.RunSeconds(2f);
        room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "MPR", true } });
        EngineLoop.RunSeconds(10f);
        return PhotonNetwork.playerList.Single(p => !p.IsLocal);
    }

    // The master's match messages reach the invited player's game: spawn of the master's avatar, start
    // positions, game start and the round's remaining time.
    [Fact]
    public void MastersMatchMessagesPlaceAndStartTheInvitedPlayer()
    {
        PhotonPlayer master = JoinMatch();
        Assert.Equal("SnowMazeOnline", SceneManager.GetActiveScene().name);
        PlayerManager remote = Spawn();
        PlayerManager local = Local();
        PhotonView relay = GameManager.Instance.GetComponent<PhotonView>();
        Vector3 point = GameManager.Instance.maze.spawnPointsParent.GetChild(3).position;

        // the master names each player (which registers it in the match), then places and starts them
        local.GetComponent<PhotonView>().ReceiveRPC(master, "SetReceivedPlayerName", "Host Player");
        remote.GetComponent<PhotonView>().ReceiveRPC(master, "SetReceivedPlayerName", "Friend Two");
        EngineLoop.RunFrames(2);
        Assert.Same(local, GameManager.Instance.GetPlayerOfId(local.playerId.Id));
        relay.ReceiveRPC(master, "RpcSetPlayersPositionMethod", local.playerId.Id, 3);
        relay.ReceiveRPC(master, "RpcStartGameMethod");
        relay.ReceiveRPC(master, "SendRemainingTimeMethod", 120);
        EngineLoop.RunFrames(2);
        Assert.True(Vector3.Distance(new Vector3(point.x, local.transform.position.y, point.z), local.transform.position) < 0.5f);
        Assert.Same(local, GameManager.Instance.LocalPlayer);
        Assert.Equal(120, GameManager.Instance.secondsRemainingInRound);
    }

    // The owner's health, pro-pack, kills and deaths reach its copy; the scoreboard order (kills, then
    // fewer deaths) follows them.
    [Fact]
    public void CopyMirrorsItsOwnersHealthProPackAndScore()
    {
        PhotonPlayer friend = HostMatch();
        PlayerManager remote = Spawn();
        EngineLoop.RunSeconds(6f);
        PlayerManager local = Local();
        PhotonView view = remote.GetComponent<PhotonView>();

        view.ReceiveRPC(friend, "SetHealth", 40f);
        view.ReceiveRPC(friend, "ReceivePropackStatus", true);
        Assert.Equal(40f, remote.playerHealth.Health);
        Assert.True(remote.propackEffector.IsProPackAvailable());
        Assert.False(local.propackEffector.IsProPackAvailable());

        view.ReceiveRPC(friend, "ReceiveDeathCount", (short)2);
        Assert.Equal(new[] { local, remote }, Scoreboard(local, remote));
        Assert.True(GameManager.Instance.IsLocalPlayerWinner());
        view.ReceiveRPC(friend, "ReceiveKillCount", (short)3);
        Assert.Equal(3, remote.playerMissionProgress.NoOfKills);
        Assert.Equal(new[] { remote, local }, Scoreboard(local, remote));
        Assert.False(GameManager.Instance.IsLocalPlayerWinner());
    }

    // The owner's outfit shows on its copy; the local player wears the outfit it has equipped.
    [Fact]
    public void CopyAndLocalPlayerWearTheirOutfits()
    {
        HostMatch();
        PlayerManager remote = Spawn();
        Devices.Run("outfit 2");
        Assert.Equal(new[] { false, false, true }, remote.playerConfig.accessoriesPerPlayer.Select(a => a.accessories[0].gameObject.activeSelf));
        Assert.Equal("MilitiaCommandoBody", remote.playerConfig.bodyRenderer.sharedMaterial.name);
        Assert.Equal(new[] { true, false, false }, Local().playerConfig.accessoriesPerPlayer.Select(a => a.accessories[0].gameObject.activeSelf));
    }

    static PlayerManager[] Scoreboard(params PlayerManager[] players)
    {
        System.Collections.Generic.List<PlayerManager> list = players.ToList();
        list.Sort(new PlayerManagerOrderingClassOnKillCount());
        return list.ToArray();
    }

    // A second device joins the LAN host's lobby and is ready; the host's Play starts the match with both
    // players. The device's moves, weapon switch, fire and pro-pack reach its copy on the host, and its hits
    // damage the host's player.
    [Fact]
    public void SecondLanDeviceJoinsTheMatchAndDrivesItsCopyOnTheHost()
    {
        PlayerManager local = LanMatch();
        PlayerManager remote = Devices.Copy;
        Assert.False(remote.IsLocalPlayer());
        Assert.Equal("Bob", remote.playerId.PlayerName);
        Assert.Same(remote, GameManager.Instance.GetPlayerOfId(remote.playerId.Id));

        Devices.Run("pose 6 0 6 90");
        EngineLoop.RunSeconds(2f);
        Assert.True(Vector3.Distance(new Vector3(6f, 0f, 6f), remote.transform.position) < 0.01f);

        Devices.Run("weapon 7 0");
        EngineLoop.RunSeconds(1f);
        WeaponCommonProperties akm = remote.weaponManager.currentWeapon;
        Assert.Equal("AKM", akm.weaponName);
        int clip = akm.CurrentAmmo;
        Devices.Run("fire");
        EngineLoop.RunSeconds(1f);
        Assert.Equal(clip - 1, akm.CurrentAmmo);

        // its pro-pack, a SyncVar the server sets, shows on the copy
        Devices.Run("propack true");
        EngineLoop.RunFrames(2);
        Assert.True(remote.propackEffector.IsProPackAvailable());

        float health = local.playerHealth.Health;
        Devices.Run("hit 2");
        EngineLoop.RunFrames(2);
        Assert.True(local.playerHealth.Health < health);
    }

    static PlayerManager LanMatch()
    {
        LanTests.OpenLan();
        LanTests.HostLan();
        Devices.JoinLan("Bob");
        EngineLoop.RunSeconds(1f);
        Assert.Equal(2, Prototype.NetworkLobby.LobbyManager.s_Singleton.lobbyPlayerList.players.Count);
        UIManager.Instance.lan_PlayerListPanel.OnJoinedButtonClicked();
        EngineLoop.RunSeconds(24f);
        return GameManager.Instance.LocalPlayer;
    }

    // In the LAN match the local player shoots the other device's player, whose device then dies of the hit:
    // the kill shows in the HUD's kill feed, the local player as the shooter.
    [Fact]
    public void KillOfTheLanCopyShowsInTheKillFeed()
    {
        PlayerManager local = LanMatch();
        Devices.Run("weapon 7 0");
        Devices.Pose(local.transform.position + local.transform.forward * 5f, 180f);
        EngineLoop.RunSeconds(2f);
        GameplayTests.Press("CnFire", 1f);
        Devices.Run("health 0");
        EngineLoop.RunSeconds(1f);
        Transform feed = MainMenuManager.Instance.inGamePlayui.deadInformationPanel.containerTransform;
        Assert.Equal(1, feed.childCount);
        DeadInformation row = feed.GetChild(0).GetComponent<DeadInformation>();
        Assert.Equal(local.playerId.PlayerName.Split(null)[0], row.shooterPlayerNameText.text);
        Assert.Equal("Bob", row.victimPlayerNameText.text);
    }

    // From the match's first round the minimap shows the other device's player only while near.
    [Fact]
    public void MinimapShowsTheLanCopyOnlyWhileNearFromTheFirstRound()
    {
        PlayerManager local = LanMatch();
        Devices.Run("weapon 7 0");
        Devices.Pose(local.transform.position + Vector3.right * 45f, 0f);
        EngineLoop.RunSeconds(2f);
        Assert.False(Devices.Copy.miniMapItem.isItemVisible);
        Devices.Pose(local.transform.position + Vector3.right * 5f, 0f);
        EngineLoop.RunSeconds(2f);
        Assert.True(Devices.Copy.miniMapItem.isItemVisible);
    }

    // The local player's pistol shot goes out to the others as the weapon fire RPC.
    [Fact]
    public void LocalGunShotGoesOutToTheOthers()
    {
        HostMatch();
        EngineLoop.RunSeconds(10f);
        PlayerManager local = Local();
        Assert.Equal("P26", local.weaponManager.currentWeaponName);
        GameplayTests.Press("CnFire", 0.5f);
        Assert.Contains(local.GetComponent<PhotonView>().viewID + " OnWeaponFire()", PhotonNetwork.sentRpcs);
    }

    // The master leaves before it has started the match: the invited player, now master, names the
    // players and starts the match itself.
    [Fact]
    public void InvitedPlayerStartsTheMatchWhenTheMasterLeaves()
    {
        PhotonPlayer master = JoinMatch();
        Spawn();
        PlayerManager local = Local();
        Assert.Null(GameManager.Instance.LocalPlayer);

        PhotonNetwork.RemoveRemotePlayer(master);
        EngineLoop.RunSeconds(8f);
        Assert.True(PhotonNetwork.isMasterClient);
        Assert.Equal(PhotonNetwork.playerName, local.playerId.PlayerName);
        Assert.Same(local, GameManager.Instance.LocalPlayer);
        Assert.True(PhotonPropertiesHelper.GetGameStartProperty());
    }
}
