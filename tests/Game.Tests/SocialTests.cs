/*
 * End-to-end tests check the game's Facebook login, its cloud dataset sync, the friends
 * leaderboard, invitations arriving by Facebook app request or Firebase push, pushed currency, a
 * rewarded video and analytics events. Each test writes JSON state files for the services before
 * booting, drives the menus, then reads back the game's memory, PlayerPrefs, the game server's
 * state and the services' state files. Some of that work happens on other threads, so State
 * retries reads of a file while it is being written, and RunUntil polls frames until a condition
 * holds. FacebookUser is the shared user record, with one friend who plays and two invitable
 * friends.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using com.ixnenor.mazemilitia;
using Facebook.Unity;
using Firebase.Messaging;
using Ixnenor.MazeMilitia.Gameplaycode;
using Newtonsoft.Json.Linq;
using torrelio.ui.mazemilitia;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using DataManager = torrelio.ui.mazemilitia.DataManager;
using UIManager = com.ixnenor.mazemilitia.UIManager;
using Application = UnityEngine.Application;

public class SocialTests : GameTest
{
    // A Facebook user with one friend who plays the game and two friends to invite.
    const string FacebookUser = "\"user\":{\"id\":\"200001\",\"name\":\"Ann Smith\",\"token\":\"EAA2\"}," +
        "\"friends\":[{\"id\":\"200002\",\"name\":\"Bob Jones\"}]," +
        "\"invitableFriends\":[{\"id\":\"inv1\",\"name\":\"Carl\"},{\"id\":\"inv2\",\"name\":\"Dora\"}]";

    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts with the tutorial marked
    /// done.
    /// </summary>
    public SocialTests()
    {
        PlayerPrefs.SetInt("Tutorial", 1);
    }

    static void Seed(string file, string json)
    {
        File.WriteAllText(Path.Combine(Application.persistentDataPath, file), json);
    }

    // A service's state file (read again while another thread of the game is writing it).
    internal static JObject State(string file)
    {
        // The loop has no exit condition. It returns on the first read that parses, and it stops
        // retrying after attempt 49.
        for (int attempt = 0; ; attempt++)
        {
            try
            {
                // Reading and parsing together means a file caught halfway through a write fails
                // either as an IO error or as bad JSON, and both cases are retried.
                return JObject.Parse(File.ReadAllText(Path.Combine(Application.persistentDataPath, file)));
            }
            catch (Exception e) when (attempt < 50 && (e is IOException || e is Newtonsoft.Json.JsonReaderException))
            {
                // Attempts 0 to 49 wait 10 ms each, about half a second in all. An error on
                // attempt 50 is not caught and fails the test.
                System.Threading.Thread.Sleep(10);
            }
        }
    }

    // Runs frames until done holds (work the game hands to threads included), for at most a few seconds.
    static void RunUntil(Func<bool> done)
    {
        Stopwatch clock = Stopwatch.StartNew();
        // Each round checks done first, so a condition already true costs no frames. The rounds
        // stop after 10 seconds of real time.
        while (!done() && clock.Elapsed.TotalSeconds < 10)
        {
            EngineLoop.RunFrames(5);
            // The short sleep gives the game's worker threads time to run between batches of
            // frames.
            System.Threading.Thread.Sleep(5);
        }
        // Evaluates done once more, so a timeout fails the test here instead of passing silently.
        Assert.True(done());
    }

    // The player taps the Facebook connect button of the profile panel.
    static void LogInWithFacebook()
    {
        BootToMainMenu();
        // The profile panel's connect button starts the login, and four seconds of engine time let
        // it complete.
        MainMenuManager.Instance.profilePanel.FBConnectButtonPressed();
        EngineLoop.RunSeconds(4f);
    }

    [Fact]
    public void FacebookLoginSignsInToTheCloudAndCachesFriends()
    {
        Seed("facebook.json", "{" + FacebookUser + "}");

        LogInWithFacebook();

        // The UID and name are those of the seeded user record. The heading shows the first name
        // in capitals.
        Assert.Equal("200001", UserProfileInfo.UID);
        Assert.NotNull(UserProfileInfo.ProfilePicture);
        Assert.Equal("Ann Smith", DataManager.Instance.Gamedata.playerProfile.playerName);
        Assert.Equal("ANN", MainMenuManager.Instance.mainMenuHeading.playerName.text);
        Assert.True(AWSManager.Instance.isUserAuthorized);
        Assert.Equal("success", PlayerPrefs.GetString("isFBLogin"));
        // the game server knows the user
        Assert.Equal("Ann Smith", (string)JObject.Parse(Scenes.Server.StateJson())["users"]["200001"]["name"]);
        // the push token is stored for the player, under the token Firebase gave
        JToken fcm = State("aws.json")["tables"]["fcm"].Single();
        // Exactly one push token entry must exist, stored under the player's uid, and its token
        // must equal the one in Firebase's state file.
        Assert.Equal("200001", (string)fcm["uid"]["S"]);
        Assert.Equal((string)State("firebase.json")["messagingToken"], (string)fcm["token"]["S"]);
        Assert.Equal(SendToDB.Instance.fcmToken, PlayerPrefs.GetString("fcmToken"));
        // The friend lists are cached on another thread, so they are polled. The lists must hold
        // the one friend who plays and both invitable friends.
        RunUntil(() => FBFriendsData.Load()?.Friends.Single().FName == "Bob Jones"
            && FBInvitableFriendsData.Load()?.Friends.Length == 2);
    }

    [Fact]
    public void CloudProgressIsRestoredOnLoginAndClearedOnLogout()
    {
        // The user is already logged in and a login is recorded in PlayerPrefs, so the boot signs
        // in without a tap.
        Seed("facebook.json", "{" + FacebookUser + ",\"loggedIn\":true,\"permissions\":[\"public_profile\",\"user_friends\",\"email\",\"publish_actions\"]}");
        // The remote dataset is keyed by provider and token. Its "cash" value of 5000 and "win"
        // value of 7 must come back as Cash and Victories.
        Seed("aws.json", "{\"remote\":{\"graph.facebook.com:EAA2\":{\"PlayerDatabase\":{" +
            "\"uid\":{\"value\":\"200001\",\"syncCount\":1},\"cash\":{\"value\":\"5000\",\"syncCount\":1},\"win\":{\"value\":\"7\",\"syncCount\":1}}}}}");
        PlayerPrefs.SetString("isFBLogin", "success");

        BootToMainMenu();

        Assert.Equal(5000, DataManager.Instance.Gamedata.Cash);
        Assert.Equal(7, DataManager.Instance.Gamedata.Victories);
        Assert.True(AWSManager.Instance.isUserAuthorized);

        // Logging out must clear the Facebook session, the UID, the login flag, the cloud
        // authorization and the stored push token.
        MyFB.Instance.OnFBLogout();
        EngineLoop.RunSeconds(3f);

        Assert.False(FB.IsLoggedIn);
        Assert.Null(UserProfileInfo.UID);
        Assert.False(PlayerPrefs.HasKey("isFBLogin"));
        Assert.False(AWSManager.Instance.isUserAuthorized);
        Assert.Empty(State("aws.json")["tables"]["fcm"]);
        // After logout, cash is back at UpdateChecker's starting amount instead of the value
        // restored from the cloud.
        Assert.Equal(UpdateChecker.Instance.InitCash, DataManager.Instance.Gamedata.Cash);
    }

    [Fact]
    public void LeaderboardRanksFacebookFriendsByKills()
    {
        // Scores of 10 for the player and 25 for the friend, so the friend is ranked first and the
        // player second.
        Seed("facebook.json", "{" + FacebookUser + ",\"scores\":{\"200001\":10,\"200002\":25}}");
        LogInWithFacebook();

        FBLeaderboard board = MainMenuManager.Instance.mainMenuHeading.fbLeaderboard;
        // The leaderboard is opened by tapping its named button, rather than by calling the board
        // directly.
        Program.Run("tap", "LeaderboardButton");
        EngineLoop.RunSeconds(1f);

        FBLeaderboardPlayer[] rows = board.topFourContent.GetComponentsInChildren<FBLeaderboardPlayer>();
        Assert.Equal(new[] { "Bob Jones", "Ann Smith" }, rows.Select(r => r.playerNameText.text));
        Assert.Equal(new[] { "Kills - 25", "Kills - 10" }, rows.Select(r => r.killsText.text));
        // The player's own rank is 2, since 10 kills is below the friend's 25.
        Assert.Equal("Rank - 2", board.yourRank.rankText.text);
        Assert.NotNull(rows[0].profilePic.texture);
        // the player granted publishing: no join button
        Assert.False(board.permissionSeekerButton.gameObject.activeSelf);
    }

    [Fact]
    public void InvitingFacebookFriendsFromTheGunShopPaysCashPerInvite()
    {
        Seed("facebook.json", "{" + FacebookUser + "}");
        LogInWithFacebook();
        // Waits until both invitable friends are cached, since the invite panel lists them from
        // that cache.
        RunUntil(() => FBInvitableFriendsData.Load()?.Friends.Length == 2);
        int cash = DataManager.Instance.Gamedata.Cash;

        InviteFriendGunSelect invite = MainMenuManager.Instance.invitFriendGunSelect;
        // Set before the panel is activated, so it opens in its cash-reward mode.
        invite.isCashGold = true;
        invite.gameObject.SetActive(true);
        Assert.Equal(new[] { "Carl", "Dora" }, invite.content.GetComponentsInChildren<FreeFriendInvite>().Select(f => f.friendName.text));
        invite.OnInviteAllButtonClicked();
        invite.OnSendButtonClicked();
        EngineLoop.RunSeconds(1f);

        // Each of the two invitations pays getCashValue, so cash grows by 2 × getCashValue. The
        // app requests must go to both invitable ids in order.
        Assert.Equal(cash + 2 * invite.getCashValue, DataManager.Instance.Gamedata.Cash);
        Assert.Equal(new[] { "inv1", "inv2" }, State("facebook.json")["appRequests"].Select(r => (string)r["toId"]));
        Assert.False(invite.gameObject.activeSelf);
    }

    [Fact]
    public void PushedInvitationsAreListedDeclinedAndJoined()
    {
        // signed in to Facebook with the permissions going online asks for
        Seed("facebook.json", "{" + FacebookUser + ",\"loggedIn\":true,\"permissions\":[\"public_profile\",\"user_friends\",\"email\"]}");
        PlayerPrefs.SetString("isFBLogin", "success");
        BootToMainMenu();

        // The "roomregion" value holds the room name and the region, split by a comma. "username"
        // is who sent it.
        FirebaseMessaging.DeliverMessage(new Dictionary<string, string> { { "roomregion", "FriendRoomPr_1DeathMatch,eu" }, { "username", "Bob" } });
        EngineLoop.RunSeconds(2f);
        // One pushed invitation raises the request counter to 1, and the heading's invite button
        // shows that count.
        Assert.Equal(1, FBAppRequestReader.Instance.TotalRequestCounter);
        Assert.Equal("1", MainMenuManager.Instance.mainMenuHeading.inviteButton.requestText.text);

        OnlineJoinPopupPanel panel = UIManager.Instance.online_JoinPopupPanel;
        panel.gameObject.SetActive(true);
        JoinButton row = panel.content.GetComponentInChildren<JoinButton>();
        // The row's first child shows the sender and the second shows the match type.
        Assert.Equal("Bob", row.transform.GetChild(0).GetComponent<Text>().text);
        Assert.Equal("DeathMatch", row.transform.GetChild(1).GetComponent<Text>().text);
        panel.OnDeclineAllButtonClicked();
        EngineLoop.RunSeconds(1f);
        // Declining all resets the counter to 0, so the next push is checked on an empty list.
        Assert.Equal(0, FBAppRequestReader.Instance.TotalRequestCounter);

        // a later invitation keeps its own region
        FirebaseMessaging.DeliverMessage(new Dictionary<string, string> { { "roomregion", "CidRoomPr_2SurvivalMatch,us" }, { "username", "Cid" } });
        EngineLoop.RunSeconds(1f);
        row = panel.content.GetComponentInChildren<JoinButton>();
        Assert.Equal("Cid", row.username);
        // The region is taken from the part after the comma, here "us", instead of reusing the
        // earlier invitation's "eu".
        Assert.Equal("us", row.regionCode);

        // its Yes joins the friend's room
        Devices.AddRoom("CidRoomPr_2SurvivalMatch", "SurvivalMatch", "SnowMaze", false);
        row.YesButtonClicked();
        EngineLoop.RunSeconds(5f);
        // The null-conditional means a failed join fails this assertion instead of throwing.
        Assert.Equal("CidRoomPr_2SurvivalMatch", PhotonNetwork.room?.Name);
    }

    [Fact]
    public void AFacebookInvitationShowsARowWhoseYesJoinsTheRoom()
    {
        // One pending app request to the player, whose data field holds the room name and region.
        Seed("facebook.json", "{" + FacebookUser + ",\"loggedIn\":true,\"permissions\":[\"public_profile\",\"user_friends\",\"email\"]," +
            "\"appRequests\":[{\"id\":\"1_200001\",\"fromId\":\"200002\",\"fromName\":\"Bob Jones\",\"toId\":\"200001\",\"data\":\"BobRoomPr_1SurvivalMatch,eu\"}]}");
        PlayerPrefs.SetString("isFBLogin", "success");
        BootToMainMenu();
        Assert.Equal(1, FBAppRequestReader.Instance.TotalRequestCounter);
        Devices.AddRoom("BobRoomPr_1SurvivalMatch", "SurvivalMatch", "SnowMaze", false);

        // the heading's invitations button opens the panel
        Program.Run("tap", "InviteButton");
        // Ten seconds of engine time are run before the panel's rows are read.
        EngineLoop.RunSeconds(10f);
        JoinButton row = UIManager.Instance.online_JoinPopupPanel.content.GetComponentInChildren<JoinButton>();
        Assert.Equal("Bob Jones", row.transform.GetChild(0).GetComponent<Text>().text);
        Assert.Equal("SurvivalMatch", row.transform.GetChild(1).GetComponent<Text>().text);
        Program.Run("tap", "Yes");
        EngineLoop.RunSeconds(3f);

        Assert.Equal("BobRoomPr_1SurvivalMatch", PhotonNetwork.room.Name);
        // Joining the room from the request must delete it from Facebook's state.
        Assert.Empty(State("facebook.json")["appRequests"]);
    }

    [Fact]
    public void OpeningTheInvitePanelAsksTheListedFriendsStatusOnce()
    {
        // Counted before the room is created, so the assertion is about the change and not the
        // total.
        int before = StatusRequests();

        OnlineTests.CreatePrivateRoom();

        Assert.True(UIManager.Instance.online_InviteFriendListPanel.gameObject.activeInHierarchy);
        // Opening the panel must ask for the status exactly once, not once per refresh.
        Assert.Equal(before + 1, StatusRequests());
    }

    // The status requests the game server holds for the online tests' friend from their player.
    static int StatusRequests()
    {
        JToken friend = JObject.Parse(Scenes.Server.StateJson())["users"]["100002"];
        // Counts only requests sent by "100001". A server with no record for "100002" counts as 0
        // rather than failing.
        return friend == null ? 0 : friend["statusRequests"].Count(r => (string)r["from"] == "100001");
    }

    [Fact]
    public void DeleteAllRemovesOnlyThePlayersFacebookInvitations()
    {
        // Two requests are seeded, one sent to the player and one the player sent. Delete must
        // remove only the first.
        Seed("facebook.json", "{" + FacebookUser + ",\"loggedIn\":true,\"permissions\":[\"public_profile\",\"user_friends\",\"email\"]," +
            "\"appRequests\":[{\"id\":\"1_200001\",\"fromId\":\"200002\",\"toId\":\"200001\",\"data\":\"BobRoomDeathMatch,DeathMatch\"}," +
            "{\"id\":\"2_200002\",\"fromId\":\"200001\",\"toId\":\"200002\"}]}");
        PlayerPrefs.SetString("isFBLogin", "success");
        BootToMainMenu();

        UIManager.Instance.OnDeleteButtonClicked();
        EngineLoop.RunSeconds(1f);

        Assert.Equal(new[] { "2_200002" }, State("facebook.json")["appRequests"].Select(r => (string)r["id"]));
    }

    [Fact]
    public void PushedGoldAndCashAreCreditedAndSaved()
    {
        BootToMainMenu();
        int gold = DataManager.Instance.Gamedata.Gold;
        int cash = DataManager.Instance.Gamedata.Cash;

        // Pushed amounts come as strings, and they must be added to the current gold and cash as
        // numbers.
        FirebaseMessaging.DeliverMessage(new Dictionary<string, string> { { "gold", "15" }, { "cash", "200" } });
        EngineLoop.RunSeconds(1f);

        Assert.Equal(gold + 15, DataManager.Instance.Gamedata.Gold);
        Assert.Equal(cash + 200, DataManager.Instance.Gamedata.Cash);
        // Reloads the save with the same encryption settings as the shop tests to prove the credit
        // was saved.
        GameData saved = ES2.Load<GameData>("gamedata", new ES2Settings { encrypt = true, encryptionPassword = Scenes.SavePassword });
        Assert.Equal(gold + 15, saved.Gold);
    }

    [Fact]
    public void StatusPingIsAnsweredToTheServer()
    {
        Seed("facebook.json", "{" + FacebookUser + "}");
        LogInWithFacebook();

        // The friend's push carries a token and a handshake number, and the game must answer by
        // writing both into its own status on the server.
        FirebaseMessaging.DeliverMessage(new Dictionary<string, string> { { "usertoken", "fcm:friend" }, { "handshake", "42" } });
        EngineLoop.RunSeconds(1f);

        JObject status = (JObject)JObject.Parse(Scenes.Server.StateJson())["users"]["200001"]["status"];
        Assert.Equal("42", (string)status["handshake"]);
        Assert.Equal("fcm:friend", (string)status["token"]);
        // The game is running but no room is open, so isopen reads "false".
        Assert.Equal("false", (string)status["isopen"]);
    }

    [Fact]
    public void StatsAreMirroredToTheCloudDataset()
    {
        Seed("facebook.json", "{" + FacebookUser + "}");
        LogInWithFacebook();

        DataManager.Instance.Gamedata.Cash = 4321;
        // The sync runs on another thread, so the local dataset is polled until the new value
        // appears.
        RunUntil(() => (string)Records()["cash"]?["value"] == "4321");
        DataManager.Instance.Gamedata.Victories = 3;
        RunUntil(() => (string)Records()["win"]?["value"] == "3");
        // the first login pushed the stats under the keys a restore reads
        Assert.NotNull(Records()["gp"]);
        Assert.NotNull(Records()["dth"]);
    }

    static JToken Records()
    {
        // Reads the local copy of the dataset under the same provider-and-token key that the
        // restore test seeds remotely.
        return State("aws.json")["local"]["graph.facebook.com:EAA2"]["PlayerDatabase"];
    }

    [Fact]
    public void RewardedVideoPaysOnlyWhenWatchedToTheEnd()
    {
        BootToMainMenu();
        int cash = DataManager.Instance.Gamedata.Cash;
        // The first claim is set up to end before the video finishes, so cash must not change.
        Seed("heyzap.json", "{\"watchToEnd\":false,\"available\":{\"incentivized\":true}}");

        MainMenuManager.Instance.invitFriendGunSelect.OnClaimFreeCashandGold();
        EngineLoop.RunSeconds(1f);
        Assert.Equal(cash, DataManager.Instance.Gamedata.Cash);

        Seed("heyzap.json", "{\"watchToEnd\":true,\"available\":{\"incentivized\":true}}");
        MainMenuManager.Instance.invitFriendGunSelect.OnClaimFreeCashandGold();
        EngineLoop.RunSeconds(1f);
        // Watching to the end pays 300 cash. The test expects the "incentivized" show count in the
        // state file to read 1.
        Assert.Equal(cash + 300, DataManager.Instance.Gamedata.Cash);
        Assert.Equal(1, (int)State("heyzap.json")["shows"]["incentivized"]);
    }

    [Fact]
    public void MenuClicksAreLoggedToAnalytics()
    {
        BootToMainMenu();

        // No frames are run before the click event is read, so it must be logged during the call
        // itself.
        MainMenuManager.Instance.OnEquipmentSelectButtonPressed();

        // Last picks the newest DashboardClick, so clicks logged during boot do not match.
        JToken click = State("firebase.json")["events"].Last(e => (string)e["name"] == "DashboardClick");
        Assert.Equal("EquipmentButton", (string)click["parameters"]["item_name"]);
        // the screen opened logs its view
        EngineLoop.RunSeconds(2f);
        // The screen view is only checked after two seconds, once the equipment screen has opened.
        Assert.Contains(State("firebase.json")["events"], e => (string)e["name"] == "ScreenView" && (string)e["parameters"]["item_name"] == "Equipment");
    }
}
