/*
 * Drives the main menu's bonus flows end to end. Returning writes an initialized GameData,
 * reshaped by the test, into the encrypted "gamedata" save and boots to the main menu. Each test
 * then presses buttons through Program.Run, waits, and asserts on the live GameData, popup texts,
 * stored rental end times and scheduled notifications. Whatever the boot must find, such as rental
 * end times from SaveTime, preferences or a heyzap.json file, is written before Returning. Time
 * checks use ranges against DateTime.Now or DateTime.UtcNow, because seconds pass between the game
 * setting a time and the assert reading it.
 */
using System;
using System.IO;
using Assets.SimpleAndroidNotifications;
using torrelio.ui.mazemilitia;
using UnityEngine;
using Xunit;

// The main menu's bonuses: daily and welcome bonus, crates, rentals, boosts, level-up and achievement popups.
public class BonusTests : GameTest
{
    /// <summary>
    /// Fetched from DataManager.Instance at every use rather than kept, so the asserts after
    /// Scenes.Boot read whatever GameData the DataManager then holds.
    /// </summary>
    static GameData Gamedata => DataManager.Instance.Gamedata;

    // A returning player whose saved game is shaped by change before the game boots.
    static void Returning(Action<GameData> change = null)
    {
        PlayerPrefs.SetInt("Tutorial", 1);
        GameData saved = new GameData();
        saved.Initialize();
        if (change != null)
        {
            change(saved);
        }
        // The save uses the game's key, encryption and Scenes.SavePassword, as BootTests does, and
        // it must be in place before BootToMainMenu boots the game that loads it.
        ES2.Save(saved, "gamedata", new ES2Settings { encrypt = true, encryptionPassword = Scenes.SavePassword });
        BootToMainMenu();
    }

    // A rental's end as the game keeps it.
    static void SaveTime(string key, DateTime utc)
    {
        // Written with the same encrypted settings as the game save. The keys are an item name
        // prefixed by "unlocktime" for rentals or "unlockupgradetime" for upgrades, and tests call
        // this before Returning so the times exist at boot.
        ES2.Save(utc, key, new ES2Settings { encrypt = true, encryptionPassword = Scenes.SavePassword });
    }

    [Fact]
    public void FirstDailyBonusIsTheWelcomeBonus()
    {
        Returning();
        Assert.True(MainMenuManager.Instance.dailyGiftController.ClaimButton.gameObject.activeSelf);

        // The claim opens the first-day popup. Its OK button is pressed only after a three-second
        // wait, and five more seconds pass before the asserts read GameData.
        Program.Run("press", "DailyGiftController.GetGift");
        Assert.True(MainMenuManager.Instance.firstDayBonus.gameObject.activeSelf);
        Program.Run("wait", "3");
        Program.Run("press", "FirstDayBonus.OnOkButtonClick");
        EngineLoop.RunSeconds(5f);

        // The welcome bonus is 400 cash, 40 gold, the pro pack, and an M4Carbine rental that is
        // also equipped.
        Assert.Equal(400, Gamedata.Cash);
        Assert.Equal(40, Gamedata.Gold);
        Assert.True(Gamedata.playerProfile.hasProPackActivated);
        Assert.True(Gamedata.RentgunsList.Contains("M4Carbine"));
        Assert.Equal("M4Carbine", Gamedata.equipedPrimaryGunName);
        Assert.Equal(1, Gamedata.DayCount);
        Assert.Equal(DateTime.Now.Date, Gamedata.LastGiftDateTime.Date);
        Assert.False(MainMenuManager.Instance.dailyGiftController.transform.parent.gameObject.activeSelf);
    }

    [Fact]
    public void DailyGiftComesOnceADay()
    {
        // Day 2 was claimed yesterday, so a gift is due: claiming shows 500 cash and 50 gold and
        // moves DayCount from 2 to 3.
        Returning(data => { data.DayCount = 2; data.LastGiftDateTime = DateTime.Now.AddDays(-1); });
        Program.Run("press", "DailyGiftController.GetGift");
        Assert.Equal("You received 500 Cash & 50 Gold.", MainMenuManager.Instance.popupPanel1.textMessage.text);
        Program.Run("wait", "1");
        Program.Run("press", "PopupPanel1.OnNoButtonClicked");
        Assert.Equal(500, Gamedata.Cash);
        Assert.Equal(50, Gamedata.Gold);
        Assert.Equal(3, Gamedata.DayCount);
        Assert.False(MainMenuManager.Instance.dailyGiftController.transform.parent.gameObject.activeSelf);

        // the same day again: nothing to claim
        Scenes.Boot();
        EngineLoop.RunSeconds(8f);
        Assert.False(MainMenuManager.Instance.dailyGiftController.transform.parent.gameObject.activeSelf);
        Assert.Equal(3, Gamedata.DayCount);
    }

    [Fact]
    public void LastDayOfTheTenDayCycleStartsItAgain()
    {
        // Nothing is pressed: the asserts right after Returning show the tenth day is paid during
        // boot, with DayCount 9 becoming 0 and one free weapon upgrade counted.
        Returning(data => { data.DbMaxDayCount = 10; data.DayCount = 9; data.LastGiftDateTime = DateTime.Now.AddDays(-1); });

        Assert.Equal(1, Gamedata.FreeGunUpgrade);
        Assert.Equal("Congratulations, You received a FREE weapon upgrade.", MainMenuManager.Instance.popupPanel1.textMessage.text);
        Assert.Equal(0, Gamedata.DayCount);
        Assert.Equal(10, Gamedata.DbMaxDayCount);
    }

    [Fact]
    public void TwentiethDayMovesToTheTenDayCycle()
    {
        // Day 19 with DbMaxDayCount as Initialize leaves it, last claimed two days ago. After the
        // claim DayCount restarts at 0, DbMaxDayCount becomes 10, and one rental is in the list.
        Returning(data => { data.DayCount = 19; data.LastGiftDateTime = DateTime.Now.AddDays(-2); });
        Program.Run("press", "DailyGiftController.GetGift");

        Assert.Equal(0, Gamedata.DayCount);
        Assert.Equal(10, Gamedata.DbMaxDayCount);
        Assert.Equal(1, Gamedata.RentgunsList.Count);
    }

    [Fact]
    public void FreeCrateGivesARewardAndWaitsTwelveHours()
    {
        Returning();
        Program.Run("press", "MainMenuManager.OnCrateButtonPressed");
        Program.Run("wait", "1");
        // Crate index 1 is the free crate, whose button carries the CrateTimer read below. Its
        // claim goes through both the crate panel and the timer's ClaimCreate.
        Program.Run("press", "CrateScript.OnPressedClaimButton 1");
        Program.Run("press", "CrateTimer.ClaimCreate");
        Program.Run("wait", "2");

        Assert.NotEqual("", MainMenuManager.Instance.cratePanelScript.cratePopUp.textMessage.text);
        Assert.False(Gamedata.playerProfile.haveFreeCrate);
        // LastClaimCrateDateTime holds the end of the cooldown, not the claim time: it lies
        // between 11.9 and 12 hours ahead.
        Assert.InRange(Gamedata.LastClaimCrateDateTime - DateTime.Now, TimeSpan.FromHours(11.9), TimeSpan.FromHours(12));
        CrateTimer timer = MainMenuManager.Instance.cratePanelScript.CrateButtons[1].GetComponent<CrateTimer>();
        Assert.StartsWith("11 : 59 :", timer.freeCrateTimerText.text);
        Assert.InRange(NotificationManager.Scheduled[(int)TypedNotification.CrateUnlock].FireAt - DateTime.Now, TimeSpan.FromHours(11.9), TimeSpan.FromHours(12));
    }

    [Fact]
    public void CrateCooldownOverMakesTheFreeCrateReady()
    {
        Returning(data => { data.LastClaimCrateDateTime = DateTime.Now.AddMinutes(-1); data.playerProfile.haveFreeCrate = false; });
        Program.Run("press", "MainMenuManager.OnCrateButtonPressed");
        Program.Run("wait", "1");

        Assert.True(Gamedata.playerProfile.haveFreeCrate);
        Assert.Equal("Ready!", MainMenuManager.Instance.cratePanelScript.CrateButtons[1].GetComponent<CrateTimer>().freeCrateTimerText.text);
    }

    [Fact]
    public void RentCrateRentsAGunForCashOnly()
    {
        // The rent crate, index 0, takes 200 of the 250 cash, leaving 50.
        Returning(data => data.Cash = 250);
        Program.Run("press", "MainMenuManager.OnCrateButtonPressed");
        Program.Run("wait", "1");
        Program.Run("press", "CrateScript.OnPressedClaimButton 0");

        Assert.Equal(50, Gamedata.Cash);
        string gun = Gamedata.RentgunsList[0];
        Assert.Contains(gun, DataManager.Instance.rentGunName);
        // The rental end is saved in UTC under "unlocktime" plus the gun name, 179 to 180 minutes
        // ahead, unlike the crate cooldown, which is kept in local time.
        Assert.InRange(DataManager.Instance.LoadData<DateTime>("unlocktime" + gun) - DateTime.UtcNow, TimeSpan.FromMinutes(179), TimeSpan.FromMinutes(180));
        Program.Run("press", "CratePopup.OnPressedPopupEquipButton");
        Assert.Equal(gun, Gamedata.equipedPrimaryGunName);

        // Called directly a second time with only 50 cash, the claim is refused with the
        // not-enough-cash popup, and no second gun is rented.
        MainMenuManager.Instance.cratePanelScript.OnPressedClaimButton(0);
        Assert.Equal(50, Gamedata.Cash);
        Assert.Equal(1, Gamedata.RentgunsList.Count);
        Assert.Equal("Sorry, You Don't Have Enough Cash.", MainMenuManager.Instance.popupPanel1.textMessage.text);
    }

    [Fact]
    public void FreeCrateSpecialGunIsRentedForADay()
    {
        Returning();
        // Called directly with 7, the free crate's gift is a gun from specialGunName, rented with
        // an end 24 hours ahead in UTC.
        MainMenuManager.Instance.cratePanelScript.FreeCrateGift(7);

        string gun = Gamedata.RentgunsList[0];
        Assert.Contains(gun, DataManager.Instance.specialGunName);
        Assert.InRange(DataManager.Instance.LoadData<DateTime>("unlocktime" + gun) - DateTime.UtcNow, TimeSpan.FromHours(23.9), TimeSpan.FromHours(24));
    }

    [Fact]
    public void RentalThatRanOutIsTakenBackAtStart()
    {
        // AKM's rental ended a minute ago while Saiga has 30 minutes left. The boot takes AKM
        // back, deletes its end time, re-equips the earlier IWIX95, and keeps Saiga.
        SaveTime("unlocktimeAKM", DateTime.UtcNow.AddMinutes(-1));
        SaveTime("unlocktimeSaiga", DateTime.UtcNow.AddMinutes(30));
        Returning(data =>
        {
            foreach (string gun in new[] { "AKM", "Saiga" })
            {
                data.Unlockgun.Add(gun, true);
                data.RentgunsList.Add(gun, true);
            }
            data.equipedPrimaryGunName = "AKM";
            data.preEquipedPrimaryGunName = "IWIX95";
        });

        Assert.False(Gamedata.Unlockgun.Contains("AKM"));
        Assert.False(ES2.Exists("unlocktimeAKM"));
        Assert.Equal("IWIX95", Gamedata.equipedPrimaryGunName);
        Assert.True(Gamedata.RentgunsList.Contains("Saiga"));
    }

    [Fact]
    public void UpgradeThatFinishedMeanwhileIsDeliveredAtStart()
    {
        SaveTime("unlockupgradetimeAKM", DateTime.UtcNow.AddMinutes(-1));
        Returning(data => data.Unlockgun.Add("AKM", true));
        // The finished upgrade is handled after boot, so three more seconds run before checking
        // that its end time is deleted and the level reads 0.
        EngineLoop.RunSeconds(3f);

        Assert.False(ES2.Exists("unlockupgradetimeAKM"));
        Assert.Equal(0, Gamedata.upgradeLevel["AKM"]);
    }

    [Fact]
    public void RentedOutfitThatRanOutIsTakenBack()
    {
        SaveTime("unlocktimeMilitiaCommando", DateTime.UtcNow.AddMinutes(-1));
        Returning(data => { data.Unlockplayer.Add("MilitiaCommando", true); data.equipedPlayerName = "MilitiaCommando"; });
        // The expired outfit rental is taken back after equipment select is opened and three
        // seconds pass, and the player falls back to StandardOutfit.
        Program.Run("press", "MainMenuManager.OnEquipmentSelectButtonPressed");
        Program.Run("wait", "3");

        Assert.False(Gamedata.Unlockplayer.Contains("MilitiaCommando"));
        Assert.Equal("StandardOutfit", Gamedata.equipedPlayerName);
    }

    [Fact]
    public void XpBoostRunsTenMinutesForAVideo()
    {
        // Today's gift counts as taken, so the daily bonus panel does not open. That panel holds
        // queued popups back until it closes.
        Returning(data => data.LastGiftDateTime = DateTime.Now);
        Program.Run("press", "XpandBonusTimer.onActivatedButtonClicked");
        Program.Run("wait", "2");

        Assert.True(Gamedata.playerProfile.hasXp150BoostActivated);
        // The boost lasts ten minutes: LastXpandCashBonusTime is its end, 9.9 to 10 minutes ahead,
        // and the timer text starts at 00 : 09 :.
        Assert.InRange(Gamedata.LastXpandCashBonusTime - DateTime.Now, TimeSpan.FromMinutes(9.9), TimeSpan.FromMinutes(10));
        Assert.StartsWith("00 : 09 :", MainMenuManager.Instance.xpandBonusTimer.xpandBonusTimer.text);
    }

    [Fact]
    public void XpBoostWithoutAVideoSaysSoAndStaysOff()
    {
        // Written before Returning. With noFill set, the tests expect no video and the
        // not-available popup instead of the boost.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "heyzap.json"), "{\"noFill\": true}");
        Returning(data => data.LastGiftDateTime = DateTime.Now);
        Program.Run("press", "XpandBonusTimer.onActivatedButtonClicked");
        Program.Run("wait", "2");

        Assert.False(Gamedata.playerProfile.hasXp150BoostActivated);
        Assert.True(MainMenuManager.Instance.popupPanel1.gameObject.activeSelf);
        Assert.Equal("Video inventory not available, Please try later.", MainMenuManager.Instance.popupPanel1.textMessage.text);
    }

    [Fact]
    public void XpBoostEndsWhenItsTimeIsOver()
    {
        // A boost whose end passed a minute ago is switched off at boot, and its time is reset to
        // default(DateTime), the same value as DateTime.MinValue checked for the pro pack below.
        Returning(data => { data.LastXpandCashBonusTime = DateTime.Now.AddMinutes(-1); data.playerProfile.hasXp200BoostActivated = true; });
        Assert.False(Gamedata.playerProfile.hasXp200BoostActivated);
        Assert.Equal(default(DateTime), Gamedata.LastXpandCashBonusTime);
    }

    [Fact]
    public void ProPackRunsTenMinutesForAVideo()
    {
        Returning(data => data.LastGiftDateTime = DateTime.Now);
        Program.Run("press", "ProPackTimer.OnProPackActivated");
        Program.Run("wait", "2");

        Assert.True(Gamedata.playerProfile.hasProPackActivated);
        Assert.InRange(Gamedata.LastPropackTime - DateTime.Now, TimeSpan.FromMinutes(9.9), TimeSpan.FromMinutes(10));
        Assert.Equal("Congratulations, You got ProPack for 10 Minutes.", MainMenuManager.Instance.popupPanel1.textMessage.text);
        Assert.StartsWith("00 : 09 :", MainMenuManager.Instance.propackTimer.proPackTimer.text);
    }

    [Fact]
    public void ProPackWithoutAVideoOffersABuyThatStaysUnpaid()
    {
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "heyzap.json"), "{\"noFill\": true}");
        Returning(data => data.LastGiftDateTime = DateTime.Now);
        Program.Run("press", "ProPackTimer.OnProPackActivated");
        Program.Run("wait", "2");
        // Without a video the popup offers a buy button. Pressing it leaves the pro pack neither
        // active nor purchased.
        Assert.True(MainMenuManager.Instance.popupPanel1.buyButton.gameObject.activeSelf);

        Program.Run("press", "PopupPanel1.OnBuyButtonClicked");
        Program.Run("wait", "2");
        Assert.False(Gamedata.playerProfile.hasProPackActivated);
        Assert.False(Gamedata.playerProfile.hasPropackPurchased);
    }

    [Fact]
    public void ProPackEndsWhenItsTimeIsOver()
    {
        Returning(data => { data.LastGiftDateTime = DateTime.Now; data.playerProfile.hasProPackActivated = true; data.LastPropackTime = DateTime.Now.AddMinutes(-1); });

        Assert.False(Gamedata.playerProfile.hasProPackActivated);
        Assert.Equal(DateTime.MinValue, Gamedata.LastPropackTime);
    }

    [Fact]
    public void LevelUpPopupOpensBeforeTheAchievementPopup()
    {
        // 25 gold waits as an achievement gift. It is paid when the level-up popup closes (20 + 25
        // = 45 gold), the preference drops to 0, and the 2x claim adds 25 more for 70.
        PlayerPrefs.SetInt("AchivementGift", 25);
        Returning(data =>
        {
            data.LastGiftDateTime = DateTime.Now;
            // 300 experience becomes level 2 with 75 left over, so 225 were used up. The level-up
            // pays 200 cash and 20 gold, and the next level needs 487.
            data.Experience = 300;
            data.unlockedAchievementsName.Add("Sharpshooter");
        });

        Assert.Equal(2, Gamedata.Level);
        Assert.Equal(75, Gamedata.Experience);
        Assert.True(MainMenuManager.Instance.levelUpgradePopup.gameObject.activeSelf);
        Assert.Equal("Level 2", MainMenuManager.Instance.levelUpgradePopup.newLevelText.text);
        Assert.Equal(200, Gamedata.Cash);
        Assert.Equal(20, Gamedata.Gold);
        Assert.False(MainMenuManager.Instance.achievementPopup.gameObject.activeSelf);
        MainMenuManager.Instance.levelViewPopup.gameObject.SetActive(true);
        Assert.Equal(" 75/487 EXP", MainMenuManager.Instance.levelViewPopup.levelViewTexts[2].text);

        Program.Run("press", "LevelupgradePopup.OnCloseButtonClick");
        Program.Run("wait", "1");
        Assert.True(MainMenuManager.Instance.achievementPopup.gameObject.activeSelf);
        Assert.Equal(45, Gamedata.Gold);
        Assert.Empty(Gamedata.unlockedAchievementsName);
        Assert.Equal(0, PlayerPrefs.GetInt("AchivementGift"));

        Program.Run("press", "AchivementPopup.On2xClaimButtonClick");
        Program.Run("wait", "2");
        Assert.Equal(70, Gamedata.Gold);
    }

    [Fact]
    public void QueuedPopupsWaitUntilTheDailyBonusPanelCloses()
    {
        PlayerPrefs.SetInt("RateUs", 5);
        Returning(data => data.Experience = 300);
        // The daily bonus panel is open here, since no gift was taken today, so the level-up popup
        // waits behind it.
        Assert.False(MainMenuManager.Instance.levelUpgradePopup.gameObject.activeSelf);

        Program.Run("press", "DailyGiftController.OnCloseButtonClicked");
        Program.Run("wait", "1");
        Assert.True(MainMenuManager.Instance.levelUpgradePopup.gameObject.activeSelf);

        // closed before its claim, the level-up still pays; the sixth start asks for a rating after it
        Program.Run("press", "LevelupgradePopup.OnCloseButtonClick");
        Program.Run("wait", "1");
        Assert.Equal(200, Gamedata.Cash);
        Assert.True(MainMenuManager.Instance.rateUsPopup.gameObject.activeSelf);
    }
}
