using System;
using System.Linq;
using Assets.Script.AchievementManagers;
using torrelio.ui.mazemilitia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The shop, the achievements list and the clan panel as a returning player reaches them from the main menu.
public class ShopTests : GameTest
{
    private static readonly ES2Settings Saved = new ES2Settings { encrypt = true, encryptionPassword = Scenes.SavePassword };

    // A returning player whose saved game holds what seed puts there, at the main menu.
    private static void ReturningPlayer(Action<GameData> seed)
    {
        PlayerPrefs.SetInt("Tutorial", 1);
        GameData saved = new GameData();
        saved.Initialize();
        seed(saved);
        ES2.Save(saved, "gamedata", Saved);
        BootToMainMenu();
        // the loading screen fades out once the remote settings have come
        EngineLoop.RunSeconds(2f);
    }

    private static GameData Game
    {
        get { return DataManager.Instance.Gamedata; }
    }

    // Equipment, then the primary guns, then a gun's button.
    private static GunSelectScript SelectPrimaryGun(string gun)
    {
        MainMenuManager.Instance.OnEquipmentSelectButtonPressed();
        EngineLoop.RunSeconds(3f);
        MainMenuManager.Instance.equipmentPanel.PrimaryWeaponShow();
        EngineLoop.RunSeconds(2f);
        GunSelectScript guns = MainMenuManager.Instance.gunSelectPanel;
        guns.GunSelectButton(gun);
        EngineLoop.RunSeconds(1f);
        return guns;
    }

    private static WeaponUpgradeData Weapon(string name)
    {
        return WeaponUpgradeDataHolder.Instance.GetWeaponUpgradeDataOf(name);
    }

    private static Button MenuButton(string name)
    {
        return MainMenuManager.Instance.mainmenuPanels[1].transform.Find(name).GetComponent<Button>();
    }

    [Fact]
    public void BuyingAGunSpendsItsPriceAndUnlocksItForGood()
    {
        int price = Weapon("KrissVector").weaponUnlockParameters.price;
        ReturningPlayer(game => game.Cash = price + 500);
        GunSelectScript guns = SelectPrimaryGun("KrissVector");

        guns.OnBuyButtonPressed();
        EngineLoop.RunSeconds(1f);
        MainMenuManager.Instance.popupPanel1.OnYesButtonClicked();
        EngineLoop.RunSeconds(1f);

        Assert.Equal(500, Game.Cash);
        Assert.True(Game.Unlockgun.Contains("KrissVector"));
        GameData saved = ES2.Load<GameData>("gamedata", Saved);
        Assert.Equal(500, saved.Cash);
        Assert.True(saved.Unlockgun.Contains("KrissVector"));
    }

    [Fact]
    public void WithoutEnoughCashNoGunIsBought()
    {
        int cash = Weapon("KrissVector").weaponUnlockParameters.price - 1;
        ReturningPlayer(game => game.Cash = cash);
        GunSelectScript guns = SelectPrimaryGun("KrissVector");

        guns.OnBuyButtonPressed();
        EngineLoop.RunSeconds(1f);

        Assert.Equal("Sorry, You Don't Have Enough Cash.", MainMenuManager.Instance.popupPanel1.textMessage.text);
        MainMenuManager.Instance.popupPanel1.OnYesButtonClicked();
        Assert.Equal(cash, Game.Cash);
        Assert.False(Game.Unlockgun.Contains("KrissVector"));
    }

    [Fact]
    public void BuyingAGrenadeAddsToTheGrenadesTheMenuCounts()
    {
        int price = Weapon("FragGrenade").weaponUnlockParameters.price;
        ReturningPlayer(game => game.Cash = price);
        int grenades = MainMenuManager.Instance.weaponUpgrader[0].ammo;
        MainMenuManager.Instance.OnEquipmentSelectButtonPressed();
        EngineLoop.RunSeconds(3f);
        MainMenuManager.Instance.equipmentPanel.ExplosiveShow();
        EngineLoop.RunSeconds(2f);

        MainMenuManager.Instance.gunSelectPanel.OnBuyButtonPressed();
        EngineLoop.RunSeconds(1f);

        Assert.Equal(0, Game.Cash);
        Assert.Equal(grenades + 1, MainMenuManager.Instance.weaponUpgrader[0].ammo);
        Assert.Equal(grenades + 1, ES2.Load<GameData>("gamedata", Saved).ammoCount["FragGrenade"]);
    }

    [Fact]
    public void EquippingAnOwnedGunMakesItThePrimary()
    {
        ReturningPlayer(game => game.Unlockgun.Add("KrissVector"));
        GunSelectScript guns = SelectPrimaryGun("KrissVector");

        guns.EquipedButtonPressed();
        EngineLoop.RunSeconds(1f);

        Assert.Equal("KrissVector", Game.equipedPrimaryGunName);
        Assert.Equal("Glock19", Game.equipedSecondaryGunName);
        Assert.Equal("KrissVector", ES2.Load<GameData>("gamedata", Saved).equipedPrimaryGunName);
    }

    [Fact]
    public void UpgradingAGunRaisesItsLevelForItsGold()
    {
        int price = Weapon("P26").weaponUpgradeParameters[0].price;
        ReturningPlayer(game => game.Gold = price + 5);
        GunSelectScript guns = SelectPrimaryGun("P26");

        guns.OnClickGunUpgradeButton();
        EngineLoop.RunSeconds(1f);

        Assert.Equal(5, Game.Gold);
        Assert.Equal(0, Game.upgradeLevel["P26"]);
        Assert.Equal(0, guns.gunsButtons.First(b => b.name == "P26").GetComponent<GunWeaponUpgrader>().upgradeLevel);
        Assert.Equal(0, ES2.Load<GameData>("gamedata", Saved).upgradeLevel["P26"]);
    }

    [Fact]
    public void AchievementsListShowsEachAchievementWithItsProgress()
    {
        ReturningPlayer(game => { });
        Game.Kills = 3;
        EngineLoop.RunFrames(2);

        MenuButton("ProfileButton").onClick.Invoke();
        EngineLoop.RunFrames(2);
        MainMenuManager.Instance.profilePanel.OnAchievementsButtonPressed();
        EngineLoop.RunFrames(2);

        AchievementItem[] rows = MainMenuManager.Instance.profilePanel.ProfilePanel[1].GetComponentsInChildren<AchievementItem>();
        Assert.Equal(AchievementManager.Instance.Achievements.Select(a => a.AName), rows.Select(r => r.achivementName));
        Assert.Equal("1/1", rows.First(r => r.achivementName == "FirstBlood").achivementValue.text);
        Assert.Equal("3/100", rows.First(r => r.achivementName == "Killer").achivementValue.text);
        Assert.Equal("0/1", rows.First(r => r.achivementName == "Winner").achivementValue.text);
    }

    [Fact]
    public void ClanButtonOpensTheClanPanel()
    {
        ReturningPlayer(game => { });

        MenuButton("ClanButton").onClick.Invoke();
        EngineLoop.RunFrames(2);

        com.clans.UI.ClanPanel clans = MainMenuManager.Instance.clanPanel;
        Assert.True(clans.gameObject.activeInHierarchy);
        Assert.True(clans.topClanPanel.gameObject.activeInHierarchy);
        Assert.True(clans.headerButtonPanel.createClanButton.gameObject.activeSelf);
    }
}
