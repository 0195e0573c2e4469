using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using com.clans.server;
using com.clans.UI;
using SendToDB = com.ixnenor.mazemilitia.SendToDB;
using FireBaseHandler = com.ixnenor.mazemilitia.FireBaseHandler;
using UserProfileInfo = com.ixnenor.mazemilitia.UserProfileInfo;
using Ixnenor.MazeMilitia.Gameplaycode;
using Assets.SimpleAndroidNotifications;
using Firebase.Messaging;
using MainMenuManager = torrelio.ui.mazemilitia.MainMenuManager;
using MyFB = com.ixnenor.mazemilitia.MyFB;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Clans through the game's ClanManager/UserManager and clan panels, against the game server stand-in.
public class ClanTests : GameTest, IDisposable
{
    /// <summary>
    /// Eight hex digits of a new Guid (the "N" format has no dashes). xUnit builds a new instance
    /// per test, so each test gets its own suffix, as in alice3f9c0a12.
    /// </summary>
    private readonly string run = Guid.NewGuid().ToString("N").Substring(0, 8);
    /// <summary>
    /// Set by Open to the panel it builds, or by BootAs to the booted game's UIManager; null until
    /// one of them runs.
    /// </summary>
    private UIManager ui;

    private static GameServerStandIn.GameServer GameServer
    {
        get { return Scenes.Server; }
    }

    // The main menu's clan part on a scene of its own, the player logged in as uid.
    private void Open(string uid)
    {
        // The UID is this player's before the scene is built and loaded.
        UserProfileInfo.UID = uid;
        SceneManager.AddScene("Clans", () => Scenes.Build(() =>
        {
            Server server = Scenes.Add<Server>();
            server.serverURL = GameServer.BaseUrl;
            server.cryptoKey = Scenes.CryptoKey;
            Scenes.Add<AWSManager>();
            Scenes.Add<torrelio.ui.mazemilitia.DataManager>();
            Scenes.Add<FireBaseHandler>().enabled = false;
            Clans.Configure(Scenes.Add<ClanManager>(), Scenes.Add<UserManager>(), Scenes.Add<SendToDB>());
            ui = Clans.BuildPanel();
        }));
        SceneManager.LoadScene("Clans");
        EngineLoop.RunFrames(2);
    }

    // The Facebook user on this device.
    private static void FacebookUser(string uid, string name, bool loggedIn)
    {
        // Name and uid are pasted into the JSON unescaped, so they must not contain quotes or
        // backslashes. The token is "T" followed by the uid.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "facebook.json"), "{\"user\":{\"id\":\"" + uid + "\",\"name\":\"" + name +
            "\",\"token\":\"T" + uid + "\"},\"loggedIn\":" + (loggedIn ? "true" : "false") + ",\"permissions\":[\"public_profile\",\"user_friends\",\"email\"]}");
    }

    // The main menu, booted as the player does, with uid logged in to Facebook under name.
    private void BootAs(string uid, string name)
    {
        FacebookUser(uid, name, true);
        PlayerPrefs.SetInt("Tutorial", 1);
        PlayerPrefs.SetString("isFBLogin", "success");
        BootToMainMenu();
        ui = UIManager.Instance;
    }

    // The menu's yes/no popup is answered Yes.
    private static void Yes()
    {
        // Frames before the answer let the popup open, and frames after let the request that Yes
        // starts be answered.
        EngineLoop.RunFrames(2);
        MainMenuManager.Instance.popupPanel1.OnYesButtonClicked();
        EngineLoop.RunFrames(3);
    }

    public void Dispose()
    {
        // xUnit calls Dispose after each test, so the static player data a test set does not carry
        // into the next.
        UserProfileInfo.ResetData();
    }

    // Another player on this device: the clan the game knew is forgotten.
    private static void LogIn(string uid)
    {
        UserProfileInfo.UID = uid;
        // ClanManager keeps the last player's clan id, so it is cleared here. CreateClan, JoinClan
        // or GetUserClanID set it again for the new player.
        ClanManager.Instance.MyClanId = null;
    }

    private static JObject Clan(string id)
    {
        // A clan id absent from the state yields null, because the JObject indexer gives null and
        // the cast keeps it. The delete and refused-create tests assert this.
        return (JObject)JObject.Parse(GameServer.StateJson())["clans"][id];
    }

    private static string[] Members(string id)
    {
        // Member ids come in the server's order; the tests expect the founder first and joiners
        // after.
        return Clan(id)["members"].Select(m => (string)m).ToArray();
    }

    // alice's clan with bob in it, as alice sees it on the clan war panel.
    private MyClanWarPanel WarPanelOfTwo(string alice, string bob)
    {
        // A clan's id is its founder's uid, so alice's clan is joined and read back as alice.
        ClanManager.Instance.CreateClan(alice, "Owls", 1);
        EngineLoop.RunFrames(3);
        LogIn(bob);
        ClanManager.Instance.JoinClan(bob, alice);
        EngineLoop.RunFrames(3);
        LogIn(alice);
        // After switching back, GetUserClanID restores alice's MyClanId before the clan war panel
        // opens from the header's war invite button.
        ClanManager.Instance.GetUserClanID(alice);
        EngineLoop.RunFrames(3);
        ui.clanPanel.gameObject.SetActive(true);
        ui.clanPanel.headerButtonPanel.OnClanWarInviteButtonClicked();
        EngineLoop.RunFrames(3);
        return ui.clanPanel.myClanWarPanel;
    }

    private void CreateClan(string name, int logo)
    {
        ui.clanPanel.headerButtonPanel.OnCreateClanButtonClicked();
        ui.clanPanel.createClanPanel.clanName.text = name;
        // The logo is chosen by its index in the create panel's logo list, by pressing that logo's
        // button as a player would.
        ui.clanPanel.createClanPanel.GetComponentInChildren<CreateClanLogoView>().logoList[logo].GetComponent<CreateLogoPrefab>().OnLogoButtonClicked();
        ui.clanPanel.createClanPanel.OnCreateClicked();
        EngineLoop.RunFrames(5);
    }

    [Fact]
    public void CreatingAClanMakesThePlayerItsOwner()
    {
        string alice = "alice" + run;
        Open(alice);
        ui.clanPanel.gameObject.SetActive(true);
        // The price is fixed at 50 with 500 cash, so a successful create leaves 450.
        ui.clanPanel.createClanPanel.createClanPrice = 50;
        torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.Cash = 500;

        CreateClan("Wolves", 2);

        Assert.Equal("Wolves", (string)Clan(alice)["displayName"]);
        Assert.Equal(2, (int)Clan(alice)["iconId"]);
        Assert.Equal(new[] { alice }, Members(alice));
        Assert.Equal(alice, ClanManager.Instance.MyClanId);
        Assert.Equal(450, torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.Cash);
        Assert.True(ui.clanPanel.myClanPanel.gameObject.activeInHierarchy);
        Assert.Equal("Wolves", ui.clanPanel.myClanPanel.myClanMemberPanel.clanName);
        // The owner's leave button reads Delete; a plain member sees Leave, as the leaving test
        // checks.
        Assert.Equal("Delete", ui.clanPanel.myClanPanel.myClanMemberPanel.leaveButton.transform.GetChild(0).GetComponent<Text>().text);
        Assert.True(ui.clanPanel.headerButtonPanel.myClanButton.gameObject.activeSelf);
        Assert.False(ui.clanPanel.headerButtonPanel.createClanButton.gameObject.activeSelf);
    }

    [Fact]
    public void JoiningAClanAddsThePlayer()
    {
        string alice = "alice" + run, bob = "bob" + run;
        Open(alice);
        ClanManager.Instance.CreateClan(alice, "Owls", 1);
        EngineLoop.RunFrames(3);
        LogIn(bob);

        ClanManager.Instance.JoinClan(bob, alice);
        EngineLoop.RunFrames(5);

        Assert.Equal(new[] { alice, bob }, Members(alice));
        Assert.Equal(alice, ClanManager.Instance.MyClanId);
        Assert.True(ClanManager.Instance.isInClan());
        Assert.Equal("Owls", ui.clanPanel.myClanPanel.myClanMemberPanel.clanName);
        Assert.Equal("2", ui.clanPanel.myClanPanel.myClanMemberPanel.clanMemberCount);
    }

    [Fact]
    public void TopClansAndAClansMembersAreListed()
    {
        string alice = "alice" + run, bob = "bob" + run, carol = "carol" + run;
        Open(alice);
        ClanManager.Instance.CreateClan(alice, "Foxes", 3);
        EngineLoop.RunFrames(3);
        LogIn(bob);
        ClanManager.Instance.JoinClan(bob, alice);
        EngineLoop.RunFrames(3);
        LogIn(carol);
        ClanManager.Instance.CreateClan(carol, "Bears", 4);
        EngineLoop.RunFrames(3);
        // A range of 100 lets the list hold every clan on the server, so the row count can be
        // compared with the server's clan count.
        ui.clanPanel.topClanPanel.topClanBasePanel.topClanRange = 100;

        ui.clanPanel.gameObject.SetActive(true);
        EngineLoop.RunFrames(3);

        TopClanPrefab[] rows = ui.clanPanel.topClanPanel.topClanBasePanel.content.GetComponentsInChildren<TopClanPrefab>();
        Assert.Equal(((JObject)JObject.Parse(GameServer.StateJson())["clans"]).Count, rows.Length);
        TopClanPrefab foxes = rows.Single(r => r.clanID == alice);
        Assert.Equal("Foxes", foxes.clanName);
        Assert.Equal("2/3", foxes.clanMembercountText.text);
        Assert.Equal("Bears", rows.Single(r => r.clanID == carol).clanNameText.text);

        foxes.OnTapToViewClicked();
        EngineLoop.RunFrames(3);

        TopClanDetailPanel detail = ui.clanPanel.topClanPanel.topClanDetailPanel;
        Assert.True(detail.gameObject.activeInHierarchy);
        Assert.Equal("Foxes", detail.clanNameText.text);
        // Ranks follow joining order: the founder is 1 and the joiner 2.
        Assert.Equal(new[] { "1 " + alice, "2 " + bob }, detail.content.GetComponentsInChildren<TopClanDetailMemberPrefab>().Select(r => r.memberRankText.text + " " + r.memberUID));
    }

    [Fact]
    public void LeavingAndDeletingAClanAfterThePopupsYes()
    {
        string alice = "alice" + run, bob = "bob" + run;
        BootAs(alice, "Alice");
        ClanManager.Instance.CreateClan(alice, "Crows", 0);
        EngineLoop.RunFrames(3);
        LogIn(bob);
        ClanManager.Instance.JoinClan(bob, alice);
        EngineLoop.RunFrames(3);
        ui.clanPanel.gameObject.SetActive(true);
        ui.clanPanel.headerButtonPanel.OnMyClanButtonClicked();
        EngineLoop.RunFrames(3);
        MyClanMemberPanel myClan = ui.clanPanel.myClanPanel.myClanMemberPanel;
        Assert.Equal("Leave", myClan.leaveButton.transform.GetChild(0).GetComponent<Text>().text);

        // Bob is the current player, so his request leaves the clan. After Yes only alice remains,
        // and bob's panel returns to joining.
        myClan.OnDeleteorLeaveClanRequest();
        Yes();

        Assert.Equal(new[] { alice }, Members(alice));
        Assert.Null(ClanManager.Instance.MyClanId);
        Assert.True(ui.clanPanel.joinClanPanel.gameObject.activeInHierarchy);

        // Back as the founder, the same request asks to delete the clan, and after Yes the server
        // has no clan under alice.
        LogIn(alice);
        ClanManager.Instance.GetUserClanID(alice);
        EngineLoop.RunFrames(3);
        Assert.Equal(alice, myClan.clanID);
        ui.clanPanel.headerButtonPanel.OnMyClanButtonClicked();
        myClan.OnDeleteorLeaveClanRequest();
        Assert.Equal("Do you really want to Delete your Clan ?", MainMenuManager.Instance.popupPanel1.textMessage.text);
        Yes();

        Assert.Null(Clan(alice));
        Assert.False(ClanManager.Instance.isInClan());
    }

    // Quick join and quick fetch: the joining player's button turns to "Stop Join", and the leader's fetch
    // brings that player into the leader's clan.
    [Fact]
    public void QuickFetchBringsAQuickJoiningPlayerIntoTheClan()
    {
        string alice = "alice" + run, bob = "bob" + run;
        Open(bob);
        ui.clanPanel.gameObject.SetActive(true);
        ui.clanPanel.headerButtonPanel.OnJoinClanButtonClicked();
        // Bob starts a quick join before any clan exists. Alice then creates a clan in the same
        // scene, and her quick fetch from the war panel pulls bob in, which bob sees after
        // refreshing his clan id.
        ui.clanPanel.joinClanPanel.OnQuickJoinButtonClicked();
        EngineLoop.RunFrames(3);
        Assert.Equal("Stop Join", ui.clanPanel.joinClanPanel.quickJoinButton.GetComponentInChildren<Text>().text);

        LogIn(alice);
        ClanManager.Instance.CreateClan(alice, "Lions", 6);
        EngineLoop.RunFrames(3);
        ui.clanPanel.headerButtonPanel.OnClanWarInviteButtonClicked();
        EngineLoop.RunFrames(3);
        ui.clanPanel.myClanWarPanel.OnQuickFetchButtonClicked();
        EngineLoop.RunFrames(3);

        LogIn(bob);
        ClanManager.Instance.GetUserClanID(bob);
        EngineLoop.RunFrames(3);
        Assert.Equal(alice, ClanManager.Instance.MyClanId);
    }

    // The leader's second press stops the quick fetch and lists the members again.
    [Fact]
    public void StoppingAQuickFetchListsTheMembersAgain()
    {
        string alice = "alice" + run, bob = "bob" + run;
        Open(alice);
        MyClanWarPanel war = WarPanelOfTwo(alice, bob);
        // The first press starts the quick fetch and the second stops it, after which both members
        // are listed and loading is hidden.
        war.OnQuickFetchButtonClicked();
        EngineLoop.RunFrames(3);
        war.OnQuickFetchButtonClicked();
        EngineLoop.RunFrames(3);

        Assert.Equal(2, war.content.GetComponentsInChildren<ClanWarMemberPrefab>().Length);
        Assert.False(war.loadingPanel.gameObject.activeSelf);
    }

    [Fact]
    public void CreatingAClanIsRefusedWithTooLittleCashOrNoName()
    {
        string alice = "alice" + run;
        BootAs(alice, "Alice");
        ui.clanPanel.gameObject.SetActive(true);
        // One below the price brings the not-enough-cash popup. At exactly the price an empty name
        // still makes no clan, and the named create succeeds, spending cash down to 0.
        torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.Cash = ui.clanPanel.createClanPanel.createClanPrice - 1;

        CreateClan("Wolves", 2);
        Assert.Equal("Sorry, You Don't Have Enough Cash.", MainMenuManager.Instance.popupPanel1.textMessage.text);
        torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.Cash += 1;
        CreateClan("", 2);
        Assert.Null(Clan(alice));

        CreateClan("Wolves", 2);
        Assert.Equal("Wolves", (string)Clan(alice)["displayName"]);
        Assert.Equal(0, torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.Cash);
    }

    [Fact]
    public void MyClansMembersAreListedWithTheirStats()
    {
        string alice = "alice" + run, bob = "bob" + run;
        BootAs(alice, "Alice");
        ClanManager.Instance.CreateClan(alice, "Owls", 1);
        EngineLoop.RunFrames(3);
        LogIn(bob);
        // Bob's record gets his name and one kill, one death and one round win. The row shows
        // rank, name, kills, deaths and wins.
        UserManager.Instance.SetUserData(bob, "Bob");
        UserManager.Instance.UpdateUserKills(bob);
        UserManager.Instance.UpdateUserDeath(bob);
        UserManager.Instance.UpdateUserRoundWin(bob);
        ClanManager.Instance.JoinClan(bob, alice);
        EngineLoop.RunFrames(3);

        ui.clanPanel.gameObject.SetActive(true);
        ui.clanPanel.headerButtonPanel.OnMyClanButtonClicked();
        EngineLoop.RunFrames(3);

        Assert.Equal(new[] { "1 Alice 0 0 0", "2 Bob 1 1 1" }, ui.clanPanel.myClanPanel.myClanMemberPanel.content.GetComponentsInChildren<MyClanMemberPrefab>()
            .Select(r => string.Join(" ", r.memberRankText.text, r.memberNameText.text, r.memberKillsText.text, r.memberDeathText.text, r.memberRoundWinText.text)));
    }

    [Fact]
    public void KickingAMemberRemovesItFromTheClanAndTheWarList()
    {
        string alice = "alice" + run, bob = "bob" + run;
        Open(alice);
        MyClanWarPanel war = WarPanelOfTwo(alice, bob);

        // The kick button is shown on bob's row for the owner, and kicking updates both the server
        // and the panel's clanMemberIds.
        ClanWarMemberPrefab row = war.content.GetComponentsInChildren<ClanWarMemberPrefab>().Single(r => r.memberid == bob);
        Assert.True(row.KickButton.gameObject.activeSelf);
        row.OnKickButtonClicked();
        EngineLoop.RunFrames(3);

        Assert.Equal(new[] { alice }, Members(alice));
        Assert.Equal(new[] { alice }, war.clanMemberIds);
    }

    [Fact]
    public void TheClanIsKnownAfterARestartAndNotToTheNextUser()
    {
        string alice = "alice" + run, bob = "bob" + run;
        BootAs(alice, "Alice");
        ClanManager.Instance.CreateClan(alice, "Owls", 1);
        EngineLoop.RunFrames(3);

        // After a restart the booted menu knows alice's clan again. A Facebook logout clears it,
        // and connecting bob, whose file starts logged out, leaves it null while registering bob's
        // name on the server.
        Restart();
        BootToMainMenu();
        Assert.Equal(alice, ClanManager.Instance.MyClanId);

        MyFB.Instance.OnFBLogout();
        EngineLoop.RunSeconds(3f);
        Assert.Null(ClanManager.Instance.MyClanId);
        FacebookUser(bob, "Bob", false);
        MainMenuManager.Instance.profilePanel.FBConnectButtonPressed();
        EngineLoop.RunSeconds(4f);
        Assert.Null(ClanManager.Instance.MyClanId);
        Assert.Equal("Bob", (string)JObject.Parse(GameServer.StateJson())["users"][bob]["name"]);
    }

    [Fact]
    public void WithAllMembersOnlineTheWarTimerIsSetAndTheWarStarts()
    {
        string alice = "alice" + run, bob = "bob" + run;
        BootAs(alice, "Alice");
        MyClanWarPanel war = WarPanelOfTwo(alice, bob);

        // the members' answers to the status request come back as pushes
        foreach (string member in new[] { alice, bob })
        {
            // Each push answers with the member's uid, the panel's current handshake number and
            // isopen true, so every member counts as online.
            FirebaseMessaging.DeliverMessage(new Dictionary<string, string> { { "uid", member }, { "handshakenumber", war.Handshakenumber.ToString() }, { "isopen", "true" } });
        }
        EngineLoop.RunFrames(3);
        // Start is today at the hour two hours ahead, minute 00. Past midnight that is earlier
        // than now and moves to tomorrow: at 23:30, Now+2h is 01:30, and today 01:00 is past, so
        // start becomes tomorrow 01:00.
        DateTime start = DateTime.Today.AddHours(DateTime.Now.AddHours(2).Hour);
        start = start < DateTime.Now ? start.AddDays(1) : start;
        Program.Run("tap", "hourDropdown " + start.Hour.ToString("00"));
        Program.Run("tap", "minuteDropdown 00");
        war.OnSetTimerButtonClicked();
        war.OnStartWarButtonClicked();
        EngineLoop.RunFrames(3);

        Assert.NotNull((string)Clan(alice)["warTimer"]);
        // Notifications 9 and 10 are expected 15 and 5 minutes before the start, within five
        // seconds.
        Assert.InRange((start.AddMinutes(-15) - NotificationManager.Scheduled[9].FireAt).TotalSeconds, -5, 5);
        Assert.InRange((start.AddMinutes(-5) - NotificationManager.Scheduled[10].FireAt).TotalSeconds, -5, 5);
    }

    [Fact]
    public void AWarRoomPushAfterAStatusAnswerOpensTheWarRoom()
    {
        string alice = "alice" + run, bob = "bob" + run;
        BootAs(alice, "Alice");
        // The multiplayer menu is entered before the war panel. The test then expects the war push
        // to put the player in a Photon room of the given name.
        MainMenuManager.Instance.OnMultiplayerButtonPressed();
        EngineLoop.RunSeconds(3f);
        MyClanWarPanel war = WarPanelOfTwo(alice, bob);

        FirebaseMessaging.DeliverMessage(new Dictionary<string, string> { { "uid", bob }, { "handshakenumber", war.Handshakenumber.ToString() }, { "isopen", "true" } });
        // A war push names the room and follows bob's status answer, which matches the war panel's
        // handshake number.
        FirebaseMessaging.DeliverMessage(new Dictionary<string, string> { { "req", "war" }, { "roomname", alice + "vs100003" } });
        EngineLoop.RunFrames(3);

        Assert.Equal(alice + "vs100003", PhotonNetwork.room.Name);
    }

    [Fact]
    public void AWarTimerTwoHoursAheadCountsDownOnTheWarAndMemberPanels()
    {
        string alice = "alice" + run, bob = "bob" + run;
        BootAs(alice, "Alice");
        MyClanWarPanel war = WarPanelOfTwo(alice, bob);
        // The dropdowns take hour and minute only, so the start lies just under two hours ahead:
        // at 10:15:40 the start is 12:15:00 and the panel reads 01:59:20.
        DateTime start = DateTime.Now.AddHours(2);
        Program.Run("tap", "hourDropdown " + start.Hour.ToString("00"));
        Program.Run("tap", "minuteDropdown " + start.Minute.ToString("00"));
        war.OnSetTimerButtonClicked();
        EngineLoop.RunFrames(1);
        string shown = war.warTimerText.text;
        Assert.StartsWith("War Start In : 01:59:", shown);
        Assert.True(war.warTimerText.gameObject.activeInHierarchy);

        ui.clanPanel.headerButtonPanel.OnMyClanButtonClicked();
        // More than a second passes before the member panel's timer is read. Its text has
        // fixed-width digits, so it orders before the earlier one under ordinal comparison.
        System.Threading.Thread.Sleep(1100);
        EngineLoop.RunFrames(1);

        Text member = ui.clanPanel.myClanPanel.myClanMemberPanel.warStartTimerText;
        Assert.True(member.gameObject.activeInHierarchy);
        Assert.StartsWith("War Start In : 01:5", member.text);
        Assert.True(string.CompareOrdinal(member.text, shown) < 0);
    }
}
