/*
 * Boots the game to its main menu and checks the menu's panels: settings, profile statistics, name
 * entry, the share card, the news feed, the recommended gun, popups, the no-internet and update
 * prompts, the time-server fallback, reminders, save migration and achievements. Tests prepare
 * their input before calling BootToMainMenu: SaveGame writes an encrypted save, and RemoteConfig
 * writes the file the Remote Config values come from. After the game acts, Saved reads the save
 * back from disk. Dispose then clears the Remote Config values so they don't carry into the next
 * test.
 */
using System;
using System.IO;
using System.Linq;
using Assets.SimpleAndroidNotifications;
using Firebase.RemoteConfig;
using torrelio.ui.mazemilitia;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ProfileTests : GameTest, IDisposable
{
    /// <summary>
    /// SaveGame and Saved both use these settings, so a save written here loads in the game, and
    /// the game's own "gamedata" save reads back here. OldUnencryptedSaveIsLoadedAndSavedEncrypted
    /// depends on this match.
    /// </summary>
    static readonly ES2Settings Encrypted = new ES2Settings { encrypt = true, encryptionPassword = Scenes.SavePassword };

    /// <summary>
    /// xUnit builds a new instance for each test, so the tutorial flag is set before every boot;
    /// the tests expect the boot to land on the main menu.
    /// </summary>
    public ProfileTests()
    {
        PlayerPrefs.SetInt("Tutorial", 1);
    }

    // Remote Config's activated values outlive a run, as on a device: leave none behind for the next test.
    public void Dispose()
    {
        // The file is deleted first, so the zero-age fetch and the activation that follow load the
        // state without it, replacing whatever values the test activated.
        File.Delete(Path.Combine(Application.persistentDataPath, "firebase.json"));
        FirebaseRemoteConfig.FetchAsync(TimeSpan.Zero);
        FirebaseRemoteConfig.ActivateFetched();
    }

    /// <summary>
    /// Starts from a fresh GameData, which Initialize fills with its defaults; the test's change is
    /// applied and the result saved encrypted under "gamedata". It must run before BootToMainMenu
    /// so the boot loads it.
    /// </summary>
    static void SaveGame(Action<GameData> change)
    {
        GameData data = new GameData();
        data.Initialize();
        change(data);
        ES2.Save(data, "gamedata", Encrypted);
    }

    /// <summary>
    /// Reads from disk rather than from DataManager's in-memory data, so an assert on it proves the
    /// game really saved.
    /// </summary>
    static GameData Saved()
    {
        return ES2.Load<GameData>("gamedata", Encrypted);
    }

    /// <summary>
    /// Wraps the given JSON object under "remoteConfig"; for example, {"version_update":"1.5"}
    /// becomes {"remoteConfig":{"version_update":"1.5"}}.
    /// </summary>
    static void RemoteConfig(string json)
    {
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "firebase.json"), "{\"remoteConfig\":" + json + "}");
    }

    /// <summary>
    /// Resources.FindObjectsOfTypeAll also finds inactive objects, which FindObjectOfType skips, so
    /// this reaches components that are closed at the moment. First throws if none exists.
    /// </summary>
    static T Closed<T>() where T : Component
    {
        return Resources.FindObjectsOfTypeAll(typeof(T)).Cast<T>().First();
    }

    [Fact]
    public void BackButtonLeavesEquipmentForTheMainMenu()
    {
        BootToMainMenu();
        MainMenuManager menu = MainMenuManager.Instance;
        // Opening equipment hides the main menu itself and swaps the heading's exit buttons for
        // back buttons; the next asserts check both halves of that swap.
        menu.OnEquipmentSelectButtonPressed();
        EngineLoop.RunSeconds(3f);
        Assert.False(menu.gameObject.activeSelf);
        Assert.True(menu.mainMenuHeading.Backbuttons.gameObject.activeInHierarchy);

        // the back button sits on the top bar; the menu it calls is closed
        menu.BackButtonPressed();
        EngineLoop.RunSeconds(2f);

        Assert.True(menu.isActiveAndEnabled);
        Assert.False(menu.equipmentPanel.gameObject.activeSelf);
        Assert.True(menu.mainMenuHeading.Exitbuttons.gameObject.activeInHierarchy);
        Assert.False(menu.mainMenuHeading.Backbuttons.gameObject.activeSelf);
        // Once back on the menu, no back action is left stored in the menu.
        Assert.Null(menu.backButtonDelegate);

        // after a logout or a lost connection every panel closes and the menu comes back
        menu.OnEquipmentSelectButtonPressed();
        Program.Run("press", "MainmenuHeading.OnSettingButtonPressed");
        EngineLoop.RunSeconds(3f);
        // Trahimam is called with both equipment and settings open, so the asserts show it closes
        // both, not just the top one.
        menu.Trahimam();
        EngineLoop.RunSeconds(3f);
        Assert.False(menu.equipmentPanel.gameObject.activeSelf);
        Assert.False(menu.mainMenuHeading.settingsPanel.gameObject.activeSelf);
        Assert.True(menu.isActiveAndEnabled);
        Assert.True(menu.mainMenuHeading.isActiveAndEnabled);
    }

    [Fact]
    public void SettingsChangeSoundMusicAndRegion()
    {
        BootToMainMenu();
        Program.Run("press", "MainmenuHeading.OnSettingButtonPressed");
        SettingScript settings = MainMenuManager.Instance.mainMenuHeading.settingsPanel;
        // Index 1 is the music slider's label; a fresh save shows 8 of 10.
        Assert.Equal(" 8/10", settings.sliderValueText[1].text);

        Program.Run("press", "SettingScript.SoundOnOffPressed");
        // Lowering by 3 from 8 gives 5, which shows as " 5/10", is saved as musicVolume 5 and sets
        // the Music category to 5/10 = 0.5.
        Program.Run("press", "SettingScript.SoundSlider -3");
        Program.Run("press", "SettingScript.AutoFirePressed");
        // Picks whichever of asia and eu is not the automatic region, so the tap is a real change
        // that the save must record.
        CloudRegionCode region = DataManager.Instance.GetAutomaticRegion() == CloudRegionCode.asia ? CloudRegionCode.eu : CloudRegionCode.asia;
        Program.Run("tap", region == CloudRegionCode.asia ? "Region ASIA" : "Region EUROPE");
        Program.Run("press", "SettingScript.SaveButtonPressed");

        Assert.False(settings.gameObject.activeSelf);
        Assert.Equal(" 5/10", settings.sliderValueText[1].text);
        // The sound toggle was pressed once, so SFX is muted to 0 and sfxOn is saved false.
        Assert.Equal(0f, AudioController.GetCategoryVolume("SFX"));
        Assert.Equal(0.5f, AudioController.GetCategoryVolume("Music"));
        GameData saved = Saved();
        Assert.Equal(region, saved.gameSettings.regionCode);
        Assert.False(saved.gameSettings.sfxOn);
        // One press of AutoFire leaves it false, so a fresh save has auto-fire on.
        Assert.False(saved.gameSettings.autoFire);
        Assert.Equal(5f, saved.gameSettings.musicVolume);

        // no region change while connected to a server
        PhotonNetwork.ConnectToRegion(CloudRegionCode.eu, "1.0");
        EngineLoop.RunSeconds(1f);
        Assert.True(PhotonNetwork.connected);
        Program.Run("press", "MainmenuHeading.OnSettingButtonPressed");
        // While connected, the settings panel still opens, but the region dropdown's container
        // stays hidden.
        Assert.False(settings.regionSelectDropdown.transform.parent.gameObject.activeSelf);
        Assert.True(settings.isActiveAndEnabled);
    }

    [Fact]
    public void ProfileShowsStatisticsAndSavesAnEditedName()
    {
        SaveGame(d =>
        {
            d.GamesPlayed = 12;
            d.Kills = 40;
            d.Deaths = 9;
            d.Victories = 5;
            d.AddKillCount("Glock19", 3);
            // The best weapon is the one with the most kills: IWIX95 with 25 beats Glock19 with 3.
            d.AddKillCount("IWIX95", 25);
        });
        BootToMainMenu();
        ProfileScript profile = MainMenuManager.Instance.profilePanel;
        Program.Run("tap", "ProfileButton");
        EngineLoop.RunSeconds(1f);

        PlayerProfileStatistics statistics = profile.ProfilePanel[0].GetComponent<PlayerProfileStatistics>();
        Assert.True(statistics.isActiveAndEnabled);
        Assert.Equal(new[] { "12", "40", "9", "5" }, new[] { statistics.gamePlayedText, statistics.killsText, statistics.deathKillsText, statistics.victoriesText }.Select(t => t.text));
        Assert.Equal("IWIX95", statistics.bestWeaponNameText.text);
        // A fresh GameData gives the name "Soldier" at level 1.
        Assert.Equal("Soldier", profile.playerIdText.text);
        Assert.Equal("LEVEL 1", profile.levelNo.text);
        Assert.True(profile.UnlockGunSlider.content.Find("Glock19").gameObject.activeSelf);
        // The unlock slider lists only guns in the save; AKM is not unlocked by default, so it has
        // no entry at all.
        Assert.Null(profile.UnlockGunSlider.content.Find("AKM"));

        Program.Run("press", "ProfileScript.OnEditButtonClicked");
        // The typed name has two words: the profile shows only "Viper", the heading shows it
        // upper-cased as "VIPER", and the save keeps the full "Viper Two".
        Program.Run("type", "editBox Viper Two");
        Program.Run("press", "ProfileScript.OnUpdateUserDisaplyName");

        Assert.Equal("Viper", profile.PlayerName.text);
        Assert.Equal("VIPER", MainMenuManager.Instance.mainMenuHeading.playerName.text);
        Assert.Equal("Viper Two", Saved().playerProfile.playerName);
    }

    [Fact]
    public void EnteredNameIsSavedEvenDuringAMatch()
    {
        BootToMainMenu();
        EnterNamePopup popup = MainMenuManager.Instance.enternamePopup;
        popup.OpenPopup();
        EngineLoop.RunSeconds(1f);
        Assert.True(popup.isActiveAndEnabled);
        // a match's manager is up, so only a compulsory save reaches the disk
        new GameObject("Match").AddComponent<Ixnenor.MazeMilitia.Gameplaycode.GameManager>();

        Program.Run("type", "editBox Ghost Rider");
        Program.Run("tap", "okBtn");

        // The same split as on the profile: the box is cut to the first word and the heading
        // upper-cases it, while the save holds "Ghost Rider".
        Assert.Equal("Ghost", popup.editBox.text);
        Assert.Equal("GHOST", MainMenuManager.Instance.mainMenuHeading.playerName.text);
        Assert.Equal("Ghost Rider", Saved().playerProfile.playerName);
    }

    [Fact]
    public void ShareCardShowsIdStatisticsAndUnlockedGuns()
    {
        SaveGame(d =>
        {
            d.playerProfile.playerName = "Hawk";
            d.GamesPlayed = 7;
            d.Kills = 21;
            d.Unlockgun.Add("AKM");
        });
        // The card shows only the UID's last six characters: "eu-west-1:0a1b2c3d4e5f" gives
        // "3d4e5f". The finally block resets the UID so later tests don't see it.
        com.ixnenor.mazemilitia.UserProfileInfo.UID = "eu-west-1:0a1b2c3d4e5f";
        try
        {
            BootToMainMenu();
            ScreenShot card = Closed<ScreenShot>();
            Program.Run("tap", "ProfileButton");
            Program.Run("tap", "ShareButton");

            Assert.Equal("ID : 3d4e5f", card.playerIDText.text);
            Assert.Equal("Hawk", card.playerNameText.text);
            Assert.Equal("Level 1", card.playerLevelText.text);
            // Matching ">7<" means 7 stands alone between the text's tags, so a value such as 17
            // would not pass.
            Assert.Contains(">7<", card.roundPlayedText.text);
            Assert.Contains(">21<", card.killValueText.text);
            // P26, IWIX95, FlamerThrower, AKM primary, Glock19 secondary
            Assert.Equal(5, card.unlockedGunsImage.Count(i => i.gameObject.activeSelf));
            Assert.False(card.bestWeapon.gameObject.activeSelf);
            // Deactivating the card hides every gun image and clears its background sprite, so the
            // next share starts from a blank card.
            card.gameObject.SetActive(false);
            Assert.DoesNotContain(card.unlockedGunsImage, i => i.gameObject.activeSelf);
            Assert.Null(card.BGImage.sprite);
        }
        finally
        {
            com.ixnenor.mazemilitia.UserProfileInfo.UID = null;
        }
    }

    [Fact]
    public void NewsFeedShowsRemoteNewsAndOffersForThePlayer()
    {
        // The feed entry's fields are separated by '|'; the first is the slide title checked
        // below, and a video link makes the slide show the YouTube logo.
        RemoteConfig("{\"feedPage1Links\":\"Season Two|New maps are here.|Watch|https://video.example/s2|11\"}");
        BootToMainMenu();
        NewsFeedPanel feed = MainMenuManager.Instance.newsFeedUiPanel;
        feed.OnEnableUI();
        EngineLoop.RunSeconds(1f);

        NewsScreens first = feed.slidePanel[0].GetComponent<NewsScreens>();
        Assert.True(feed.slidePanel[0].activeSelf);
        Assert.Equal("Season Two", first.titleText.text);
        Assert.True(first.youtubLogo.gameObject.activeSelf);
        // Each row of the feed's list holds its heading text in its first child; these headings
        // are used to find rows by their wording.
        string[] headings = Enumerable.Range(0, feed.content.childCount)
            .Select(i => feed.content.GetChild(i).GetChild(0).GetComponent<UnityEngine.UI.Text>().text).ToArray();
        Assert.Contains(headings, h => h.Contains("Want To Login Facebook"));
        // the free crate row claims the crate and reminds the player when the next one is ready
        NotificationManager.CancelAll();
        // The row's third child is its button; clicking it claims the free crate.
        feed.content.GetChild(Array.FindIndex(headings, h => h.Contains("Claim Free crate"))).GetChild(2)
            .GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        EngineLoop.RunSeconds(1f);
        Assert.False(DataManager.Instance.Gamedata.playerProfile.haveFreeCrate);
        // The reminder for the next crate fires about 12 hours from now.
        Assert.Equal(12, Math.Round((NotificationManager.Scheduled[7].FireAt - DateTime.Now).TotalHours));

        // NextSlide shows the second slide and hides the first.
        Program.Run("press", "NewsFeedPanel.NextSlide");
        Assert.True(feed.slidePanel[1].activeSelf);
        Assert.False(feed.slidePanel[0].activeSelf);
        feed.BackButton();
        EngineLoop.RunSeconds(1f);
        Assert.False(feed.gameObject.activeSelf);
        Assert.True(MainMenuManager.Instance.isActiveAndEnabled);
    }

    [Fact]
    public void MainMenuRecommendsTheNextLevelsGun()
    {
        BootToMainMenu();
        MainMenuRecommendItem recommended = MainMenuManager.Instance.mainmenuRecommendItem;
        Assert.True(recommended.isActiveAndEnabled);
        // The gun expected is the first level-2 weapon that is neither unlocked nor special; the
        // card's sprite is named after it.
        string expected = WeaponUpgradeDataHolder.Instance.GetWeaponsAtLevel(2)
            .First(g => !DataManager.Instance.Gamedata.Unlockgun.Contains(g) && !DataManager.Instance.specialGunName.Contains(g));
        Assert.EndsWith(expected, recommended.recoomendedItemImage.sprite.name);

        Program.Run("press", "MainMenuRecommendItem.OnRecommendedItemClicked");
        EngineLoop.RunSeconds(3f);
        GunSelectScript gunSelect = MainMenuManager.Instance.gunSelectPanel;
        Assert.True(gunSelect.isActiveAndEnabled);
        Assert.Equal(expected, gunSelect._gunName);
        MainMenuManager.Instance.BackButtonPressed();
        EngineLoop.RunSeconds(2f);
        Assert.False(gunSelect.gameObject.activeSelf);
        Assert.True(MainMenuManager.Instance.isActiveAndEnabled);
    }

    [Fact]
    public void PopupAsksBeforeLoggingOutAndEquipsAGiftedGun()
    {
        BootToMainMenu();
        PopupPanel1 popup = MainMenuManager.Instance.popupPanel1;
        MainMenuManager.Instance.profilePanel.gameObject.SetActive(true);
        EngineLoop.RunSeconds(1f);

        Program.Run("press", "ProfileScript.OnLogOutButtonPressed");
        EngineLoop.RunSeconds(1f);
        Assert.True(popup.isActiveAndEnabled);
        Assert.Equal("Do you really want to LogOut ?", popup.textMessage.text);
        Assert.True(popup.yesButton.gameObject.activeSelf);
        // The asking popup relabels its OK button "No" and shows Yes beside it.
        Assert.Equal("No", popup.okButton.GetComponentInChildren<UnityEngine.UI.Text>().text);
        Program.Run("press", "PopupPanel1.OnNoButtonClicked");
        Assert.False(popup.gameObject.activeSelf);
        Assert.True(MainMenuManager.Instance.profilePanel.gameObject.activeSelf);

        bool after = false;
        // This callback must run when Equip is pressed; the assert on after shows that it did.
        popup.methodAfterEquip = () => after = true;
        popup.SetPopupForPayBuyEquipButton("You got AKM on Rent for 1 Hour.", "AKM", true, true, true, false, false, "GunImage/");
        popup.OpenPopup();
        EngineLoop.RunSeconds(2f);
        Assert.True(popup.equipButton.gameObject.activeSelf);
        Assert.False(popup.okButton.gameObject.activeSelf);
        Program.Run("press", "PopupPanel1.OnEquipButtonClicked");

        Assert.True(after);
        Assert.False(popup.gameObject.activeSelf);
        // Equipping the rented AKM makes it the saved primary gun.
        Assert.Equal("AKM", Saved().equipedPrimaryGunName);
    }

    [Fact]
    public void NoInternetPopupRetriesOnceConnected()
    {
        BootToMainMenu();
        int retried = 0;
        // Reachability is forced off; the finally block restores it so later tests boot online.
        Application.internetReachability = NetworkReachability.NotReachable;
        try
        {
            MainMenuManager.Instance.OnQuickPlayButtonClicked();
            torrelio.ui.mazemilitia.NoInternetPopup popup = StartGameUI.Instance.noInternetPopup;
            Assert.True(popup.isActiveAndEnabled);
            Assert.Equal("Make Sure You Are Connected To The Internet.", popup.popUptext.text);
            popup.gameObject.SetActive(false);
            // The callback counts retries; it must run only after a retry while connected.
            StartGameUI.Instance.ShowInternetPopup(() => retried++);

            // A retry while still unreachable keeps the popup open and doesn't call the callback.
            Program.Run("press", "NoInternetPopup.OnRetryButtonClick");
            Assert.True(popup.gameObject.activeSelf);
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Program.Run("press", "NoInternetPopup.OnRetryButtonClick");
            Assert.False(popup.gameObject.activeSelf);
            Assert.Equal(1, retried);
        }
        finally
        {
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }

    [Fact]
    public void NewerRemoteVersionAsksForAnUpdateInsteadOfTheMenu()
    {
        RemoteConfig("{\"version_update\":\"1.5\"}");
        // values activated by an earlier run are those the start reads
        FirebaseRemoteConfig.FetchAsync(TimeSpan.Zero);
        FirebaseRemoteConfig.ActivateFetched();

        BootToMainMenu();

        torrelio.ui.mazemilitia.NoInternetPopup popup = StartGameUI.Instance.noInternetPopup;
        Assert.True(popup.isActiveAndEnabled);
        Assert.Equal("Please Update to version 1.5", popup.popUptext.text);
        Assert.True(popup.updateButton.gameObject.activeSelf);
        Assert.False(popup.retryButton.gameObject.activeSelf);
        // The main menu stays inactive behind the update popup, so Closed is needed to find it.
        Assert.False(Closed<MainMenuManager>().gameObject.activeSelf);
    }

    [Fact]
    public void BootGoesOnWithTheDeviceClockWhenTheTimeServerIsDown()
    {
        // With the time server stopped, the boot must still reach the menu and take its time from
        // the device clock. The finally block restarts the server.
        Scenes.Server.Stop();
        try
        {
            BootToMainMenu();
            Assert.Equal("Mainmenu", SceneManager.GetActiveScene().name);
            Assert.True(MainMenuManager.Instance.isActiveAndEnabled);
            // The fallback time must lie within the last minute of the device's UTC clock.
            Assert.InRange(InternetTime.CurrentUtcTime, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
        }
        finally
        {
            Scenes.Server.Start();
        }
    }

    [Fact]
    public void RemindersAreScheduledWhileThePlayerIsAway()
    {
        // The list is cleared first, so every entry read below was scheduled by the boot.
        NotificationManager.CancelAll();
        BootToMainMenu();

        // Reminder ids 2 to 6 fire about 48, 72, 96, 240 and 480 hours after the boot; the first
        // of them is the daily-bonus reminder.
        Assert.Equal(new[] { 48, 72, 96, 240, 480 }, new[] { 2, 3, 4, 5, 6 }
            .Select(id => (int)Math.Round((NotificationManager.Scheduled[id].FireAt - DateTime.Now).TotalHours)));
        Assert.Equal("Don't forget to claim your Daily Bonus!!!", NotificationManager.Scheduled[2].Title);
    }

    [Fact]
    public void OldUnencryptedSaveIsLoadedAndSavedEncrypted()
    {
        GameData old = new GameData();
        old.Initialize();
        old.Cash = 777;
        // Saved without settings, so the save is unencrypted.
        ES2.Save(old, "gamedata");

        BootToMainMenu();

        Assert.Equal(777, DataManager.Instance.Gamedata.Cash);
        // Reading with encryption succeeds, so the boot has re-saved the loaded data encrypted.
        Assert.Equal(777, Saved().Cash);
    }

    // An achievement completed by a change of cash reaches the save, unlocked and with its progress.
    [Fact]
    public void CompletedAchievementIsSavedWithItsProgress()
    {
        // 99990 plus the 20 added below gives 100010 cash, the value the "cash" property is
        // expected to hold.
        SaveGame(data => data.Cash = 99990);
        BootToMainMenu();
        DataManager.Instance.Gamedata.Cash += 20;
        // One second gives the achievement check and its save time to run.
        EngineLoop.RunSeconds(1f);

        GameData saved = Saved();
        // The save keeps achievements and properties as JSON strings under these keys, so they are
        // deserialized before the search.
        Assert.Contains(Newtonsoft.Json.JsonConvert.DeserializeObject<Assets.Script.AchievementManagers.Achievement[]>(saved.achievementData["Achievements"]), a => a.AName == "Rich" && a.AUnlocked);
        Assert.Contains(Newtonsoft.Json.JsonConvert.DeserializeObject<Assets.Script.AchievementManagers.Property[]>(saved.achievementData["Properties"]), p => p.PName == "cash" && p.PValue == 100010);
    }
}
