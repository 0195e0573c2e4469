// The main menu's Bonuses part (daily bonus, welcome bonus, crates, rentals, boosts, level-up and
// achievement popups and the order they open in): the scene data it needs, built in code.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using torrelio.ui.mazemilitia;

public static class Bonuses
{
    // The popups the sequencer opens one after another, first to last.
    static readonly string[] PopupOrder = { "LevelupgradePopup", "AchivementPopup", "RateUsPopup" };

    public static void MainmenuObjects()
    {
        MainMenuManager menu = Root<MainMenuManager>();
        // each reward the menu shows (cash, gold, pro-pack, XP, the two guns) flashes on its own, and a
        // flash's end hands on to the next one
        menu.cashAnim = Flash(menu, "CashFlash");
        menu.goldAnim = Flash(menu, "GoldFlash");
        menu.propackAnim = Flash(menu, "PropackFlash");
        menu.xpAnim = Flash(menu, "XpFlash");
        menu.primaryAnim = Flash(menu, "PrimaryFlash");
        menu.secondaryAnim = Flash(menu, "SecondaryFlash");
        DailyGiftController daily = DailyBonusPanel();
        menu.dailyGiftController = daily;
        Root<com.ixnenor.mazemilitia.UIManager>().dailyGiftBonus = daily;
        Crates();
        // the boosts' panels stand in the menu and start with it
        ProPackTimer propack = Scenes.Child<ProPackTimer>(menu, "ProPack");
        propack.TimeRemainingText = Scenes.Child<Text>(propack, "TimeRemaining");
        propack.proPackTimer = Scenes.Child<Text>(propack, "Timer");
        propack.inActiveText = Scenes.Child<Text>(propack, "Inactive");
        propack.buyPropackButton = Scenes.Child<Button>(propack, "Buy");
        propack.activateButton = Scenes.Child<Button>(propack, "Activate");
        menu.propackTimer = propack;
        XpandBonusTimer xp = Scenes.Child<XpandBonusTimer>(menu, "XpBoost");
        xp.xpandBonusTimer = Scenes.Child<Text>(xp, "Timer");
        xp.xpValues = Scenes.Child<Text>(xp, "Value");
        xp.timeRemainningText = Scenes.Child<Text>(xp, "TimeRemaining");
        xp.xpandBonusActiveButton = Scenes.Child<Button>(xp, "Activate");
        menu.xpandBonusTimer = xp;
        // the respawn screen's and the scoreboard's top bars count every cash and gold change up from the
        // number they show
        if (Root<InGameRespawn>() == null)
        {
            InGameRespawn respawn = Scenes.Add<InGameRespawn>(false);
            respawn.cashText = Counter(respawn, "Cash");
            respawn.goldText = Counter(respawn, "Gold");
        }
        if (Root<ScoreboardPanel>() == null)
        {
            ScoreboardPanel scoreboard = Scenes.Add<ScoreboardPanel>(false);
            scoreboard.cashText = Counter(scoreboard, "Cash");
            scoreboard.goldText = Counter(scoreboard, "Gold");
        }
        Equipments equipment = Root<Equipments>();
        Button commando = equipment == null || equipment.PlayerButtons == null ? null : equipment.PlayerButtons.FirstOrDefault(b => b.name == "MilitiaCommando");
        if (commando != null)
        {
            // the rented outfit's countdown badge, named after the outfit whose rent it counts
            PlayerUnlockTimer rent = Scenes.Child<PlayerUnlockTimer>(commando, "MilitiaCommando");
            rent.timerText = Scenes.Child<Text>(rent, "Timer");
        }
        if (Root<TimerUpgrader>() == null)
        {
            Scenes.Add<TimerUpgrader>();
        }
        LevelupgradePopup levelUp = Scenes.Add<LevelupgradePopup>(false);
        Scenes.Child<RectTransform>(levelUp, "Content");
        levelUp.BonusCaseValue = Enumerable.Range(0, 51).Select(level => level * 100).ToArray();
        levelUp.BonusGoldValue = Enumerable.Range(0, 51).Select(level => level * 10).ToArray();
        LevelViewPopUP levelView = Scenes.Add<LevelViewPopUP>(false);
        levelView.levelViewTexts = Enumerable.Range(0, 4).Select(i => Scenes.Child<Text>(levelView, "Text" + i)).ToArray();
        AchivementPopup achievements = AchievementPopup();
        RateUsPopup rateUs = Scenes.Add<RateUsPopup>(false);
        rateUs.starImages = Enumerable.Range(0, 5).Select(i => Scenes.Child<Image>(rateUs, "Star" + i)).ToArray();
        PopupSequencer sequencer = Scenes.Add<PopupSequencer>();
        GameObject[] panels = { levelUp.gameObject, achievements.gameObject, rateUs.gameObject };
        sequencer.Sequences = PopupOrder.Select((name, i) => new PopupSequencer.PopupDetails { popupName = name, sequenceNo = i + 1, popupPanel = panels[i] }).ToList();
    }

    // The daily bonus panel: opened by the start of the menu, one button a day ("0".."19") in its
    // scroll list, the claim button and the day labels that change with the pro-pack.
    static DailyGiftController DailyBonusPanel()
    {
        GameObject panel = new GameObject("DailyBonusPanel");
        panel.SetActive(false);
        DailyGiftController daily = Scenes.Child<DailyGiftController>(panel.transform, "DailyGift");
        daily.ClaimButton = Scenes.Child<Button>(daily, "Claim");
        daily.day4P = Scenes.Child<Image>(daily, "Day4Propack");
        daily.day4M = Scenes.Child<Image>(daily, "Day4Medkit");
        daily.day13P = Scenes.Child<Image>(daily, "Day13Propack");
        daily.day13R = Scenes.Child<Image>(daily, "Day13Remoter");
        daily.day19P = Scenes.Child<Image>(daily, "Day19Propack");
        daily.day19G = Scenes.Child<Image>(daily, "Day19Gun");
        daily.day4 = Scenes.Child<Text>(daily, "Day4");
        daily.day13 = Scenes.Child<Text>(daily, "Day13");
        daily.day19 = Scenes.Child<Text>(daily, "Day19");
        Magnification scroll = daily.gameObject.AddComponent<Magnification>();
        daily.MagnificationScript = scroll;
        scroll.DailyGiftControllerScript = daily;
        scroll.horizontalScrollSnap = daily.gameObject.AddComponent<HorizontalScrollSnap>();
        scroll.Buttons = Enumerable.Range(0, 20).Select(day =>
        {
            DailyGiftItem item = Scenes.Child<DailyGiftItem>(daily, day.ToString());
            item.gameObject.AddComponent<Image>();
            item.day = Scenes.Child<Text>(item, "Day");
            item.GiftInfo = Scenes.Child<Text>(item, "Info");
            item.GiftedPanel = new GameObject("Gifted");
            item.GiftedPanel.transform.SetParent(item.transform, false);
            return item.gameObject;
        }).ToArray();
        return daily;
    }

    // The crate panel: the rent (0), free (1) and ad (2) crates, each with its claim button, the free
    // one with its cooldown timer; and the popup that opens a crate.
    static void Crates()
    {
        CrateScript crates = Scenes.Add<CrateScript>(false);
        Transform window = Scenes.Child<RectTransform>(crates, "Window").transform;
        crates.CrateButtons = new[] { "RentCrate", "FreeCrate", "AdCrate" }.Select(name =>
        {
            Button crate = Scenes.Child<Button>(window, name);
            Scenes.Child<Image>(crate, "Crate");
            Scenes.Child<Image>(crate, "Normal");
            Scenes.Child<Image>(crate, "Selected");
            return crate;
        }).ToArray();
        crates.ClaimButtons = crates.CrateButtons.Select(crate => Scenes.Child<Button>(window, crate.name + "Claim")).ToArray();
        CrateTimer timer = crates.CrateButtons[1].gameObject.AddComponent<CrateTimer>();
        timer.freeCrateTimerText = Scenes.Child<Text>(crates.CrateButtons[1].transform, "Timer");
        timer.freeCrateButton = crates.CrateButtons[1];
        CratePopup popup = Scenes.Add<CratePopup>(false);
        popup.crateSprite = new List<Sprite>();
        popup.popupImages = new[] { Scenes.Child<Image>(popup, "OkButton"), Scenes.Child<Image>(popup, "EquipButton") };
        popup.popupBG = Scenes.Child<Image>(popup, "Popup");
        Flash(popup.popupBG.gameObject);
        crates.cratePopUp = popup;
    }

    // The achievements popup: the list it fills from a row template (icon, name, flash).
    static AchivementPopup AchievementPopup()
    {
        AchivementPopup popup = Scenes.Add<AchivementPopup>(false);
        popup.achievementStore = Scenes.Child<ScrollRect>(popup, "Store");
        popup.achievementStore.content = Scenes.Child<RectTransform>(popup.achievementStore.transform, "Content");
        GameObject row = new GameObject("Achievement");
        row.SetActive(false);
        row.transform.SetParent(popup.transform, false);
        Scenes.Child<Image>(row.transform, "Icon");
        Scenes.Child<Text>(row.transform, "Name");
        Flash(row);
        popup.oneAchievement = row;
        return popup;
    }

    static FlashAnimation Flash(Component parent, string name)
    {
        return Flash(Scenes.Child<RectTransform>(parent, name).gameObject);
    }

    static FlashAnimation Flash(GameObject holder)
    {
        FlashAnimation flash = holder.AddComponent<FlashAnimation>();
        flash.callOnEnable = false;
        flash.flashImage = Scenes.Child<Image>(flash, "Flash");
        return flash;
    }

    static Text Counter(Component panel, string name)
    {
        Text text = Scenes.Child<Text>(panel, name);
        text.text = "0";
        return text;
    }

    static T Root<T>() where T : Component
    {
        return Scenes.Built<T>();
    }
}
