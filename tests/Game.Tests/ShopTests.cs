/*
 * End-to-end tests drive the main menu's shop, equipment, achievements, clan and in-app purchase
 * screens the way a returning player would, then check the live GameData and the encrypted save on
 * disk. Each test first writes a save (and sometimes a service's JSON state file) before booting,
 * so the game starts from a known state. Helpers chain the menu calls in the order the UI needs
 * them. Engine time is run between calls so that work begun by a press has finished before
 * anything is asserted. Amounts are set relative to each item's configured price, so the expected
 * leftovers do not depend on the prices themselves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Script.AchievementManagers;
using Ixnenor.MazeMilitia.Gameplaycode;
using Newtonsoft.Json.Linq;
using torrelio.ui.mazemilitia;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using DataManager = torrelio.ui.mazemilitia.DataManager;

// The shop, the achievements list and the clan panel as a returning player reaches them from the main menu.
public class ShopTests : GameTest
{
    /// <summary>
    /// Every load in these tests must use these same encryption settings. Otherwise the save
    /// written by ReturningPlayer, or written again by the game after a purchase, could not be read
    /// back for the assertions.
    /// </summary>
    private static readonly ES2Settings Saved = new ES2Settings { encrypt = true, encryptionPassword = Scenes.SavePassword };

    // A returning player whose saved game holds what seed puts there, at the main menu.
    private static void ReturningPlayer(Action<GameData> seed)
    {
        // Marks the tutorial as done, so the boot goes straight to the main menu with the seeded
        // save.
        PlayerPrefs.SetInt("Tutorial", 1);
        // Starts from a freshly initialized GameData rather than a loaded one, so the only
        // differences from a new game are what seed sets.
        GameData saved = new GameData();
        saved.Initialize();
        seed(saved);
        // The save has to be on disk before BootToMainMenu, because that is when the game reads
        // it.
        ES2.Save(saved, "gamedata", Saved);
        BootToMainMenu();
        // the loading screen fades out once the remote settings have come
        EngineLoop.RunSeconds(2f);
    }

    /// <summary>
    /// Reads DataManager's current GameData on every access. The assertions therefore see whatever
    /// instance the game holds at that moment, not a copy taken earlier.
    /// </summary>
    private static GameData Game
    {
        get { return DataManager.Instance.Gamedata; }
    }

    // Equipment, then the primary guns, then a gun's button.
    private static GunSelectScript SelectPrimaryGun(string gun)
    {
        // Each screen change is followed by a few seconds of engine time, so the panel the next
        // call uses is active before it is touched.
        MainMenuManager.Instance.OnEquipmentSelectButtonPressed();
        EngineLoop.RunSeconds(3f);
        MainMenuManager.Instance.equipmentPanel.PrimaryWeaponShow();
        EngineLoop.RunSeconds(2f);
        // The same gun panel is returned so that callers can press its buy, equip, rent, upgrade
        // and trial buttons for the gun selected here.
        GunSelectScript guns = MainMenuManager.Instance.gunSelectPanel;
        guns.GunSelectButton(gun);
        EngineLoop.RunSeconds(1f);
        return guns;
    }

    private static WeaponUpgradeData Weapon(string name)
    {
        // Prices are read from the game's own weapon data, so the expected cash and gold below
        // stay right if a price changes.
        return WeaponUpgradeDataHolder.Instance.GetWeaponUpgradeDataOf(name);
    }

    private static Button MenuButton(string name)
    {
        // Looks up a child of the second main-menu panel by its object name. Transform.Find
        // returns null for an unknown name, so a renamed button fails here with a null reference.
        return MainMenuManager.Instance.mainmenuPanels[1].transform.Find(name).GetComponent<Button>();
    }

    [Fact]
    public void BuyingAGunSpendsItsPriceAndUnlocksItForGood()
    {
        // Cash is set to price + 500. A purchase that takes exactly the price leaves 500, and the
        // test expects that amount both in memory and in the save.
        int price = Weapon("KrissVector").weaponUnlockParameters.price;
        ReturningPlayer(game => game.Cash = price + 500);
        GunSelectScript guns = SelectPrimaryGun("KrissVector");

        guns.OnBuyButtonPressed();
        EngineLoop.RunSeconds(1f);
        // The buy press only asks for confirmation, and the Yes of the popup is what completes the
        // purchase.
        MainMenuManager.Instance.popupPanel1.OnYesButtonClicked();
        EngineLoop.RunSeconds(1f);

        Assert.Equal(500, Game.Cash);
        Assert.True(Game.Unlockgun.Contains("KrissVector"));
        // Reloading from disk proves the purchase was saved and did not only change memory.
        GameData saved = ES2.Load<GameData>("gamedata", Saved);
        Assert.Equal(500, saved.Cash);
        Assert.True(saved.Unlockgun.Contains("KrissVector"));
    }

    [Fact]
    public void WithoutEnoughCashNoGunIsBought()
    {
        // One below the price is the closest case that must still be refused.
        int cash = Weapon("KrissVector").weaponUnlockParameters.price - 1;
        ReturningPlayer(game => game.Cash = cash);
        GunSelectScript guns = SelectPrimaryGun("KrissVector");

        guns.OnBuyButtonPressed();
        EngineLoop.RunSeconds(1f);

        Assert.Equal("Sorry, You Don't Have Enough Cash.", MainMenuManager.Instance.popupPanel1.textMessage.text);
        MainMenuManager.Instance.popupPanel1.OnYesButtonClicked();
        // The popup is dismissed, and cash and the unlocked list must be exactly as seeded.
        Assert.Equal(cash, Game.Cash);
        Assert.False(Game.Unlockgun.Contains("KrissVector"));
    }

    [Fact]
    public void BuyingAGrenadeAddsToTheGrenadesTheMenuCounts()
    {
        // Cash equals the grenade's price exactly, so a successful buy leaves 0.
        int price = Weapon("FragGrenade").weaponUnlockParameters.price;
        ReturningPlayer(game => game.Cash = price);
        // The grenade count is read after boot, from the first weapon upgrader. One purchase must
        // raise it by one in the menu and in the save's ammoCount under "FragGrenade".
        int grenades = MainMenuManager.Instance.weaponUpgrader[0].ammo;
        MainMenuManager.Instance.OnEquipmentSelectButtonPressed();
        EngineLoop.RunSeconds(3f);
        MainMenuManager.Instance.equipmentPanel.ExplosiveShow();
        EngineLoop.RunSeconds(2f);

        // Unlike the gun purchase, no popup is confirmed here, and the test expects the grenade to
        // be bought on the press itself.
        MainMenuManager.Instance.gunSelectPanel.OnBuyButtonPressed();
        EngineLoop.RunSeconds(1f);

        Assert.Equal(0, Game.Cash);
        Assert.Equal(grenades + 1, MainMenuManager.Instance.weaponUpgrader[0].ammo);
        Assert.Equal(grenades + 1, ES2.Load<GameData>("gamedata", Saved).ammoCount["FragGrenade"]);
    }

    [Fact]
    public void EquippingAnOwnedGunMakesItThePrimary()
    {
        // The gun is already owned in the save, so the gun panel offers equip rather than buy.
        ReturningPlayer(game => game.Unlockgun.Add("KrissVector"));
        GunSelectScript guns = SelectPrimaryGun("KrissVector");

        guns.EquipedButtonPressed();
        EngineLoop.RunSeconds(1f);

        Assert.Equal("KrissVector", Game.equipedPrimaryGunName);
        // Equipping a primary must leave the secondary as it was, which for a fresh save is
        // "Glock19".
        Assert.Equal("Glock19", Game.equipedSecondaryGunName);
        Assert.Equal("KrissVector", ES2.Load<GameData>("gamedata", Saved).equipedPrimaryGunName);
    }

    [Fact]
    public void UpgradingAGunRaisesItsLevelForItsGold()
    {
        // Gold is the first upgrade step's price + 5, so a single upgrade leaves 5.
        int price = Weapon("P26").weaponUpgradeParameters[0].price;
        ReturningPlayer(game => game.Gold = price + 5);
        GunSelectScript guns = SelectPrimaryGun("P26");

        guns.OnClickGunUpgradeButton();
        EngineLoop.RunSeconds(1f);

        Assert.Equal(5, Game.Gold);
        // After one upgrade the level reads 0 in GameData, on the gun's button and in the save. A
        // gun that has not been upgraded therefore sits below 0 on this scale.
        Assert.Equal(0, Game.upgradeLevel["P26"]);
        Assert.Equal(0, guns.gunsButtons.First(b => b.name == "P26").GetComponent<GunWeaponUpgrader>().upgradeLevel);
        Assert.Equal(0, ES2.Load<GameData>("gamedata", Saved).upgradeLevel["P26"]);
    }

    [Fact]
    public void AchievementsListShowsEachAchievementWithItsProgress()
    {
        ReturningPlayer(game => { });
        // Kills are changed in memory after boot and given two frames, before the profile panel is
        // opened.
        Game.Kills = 3;
        EngineLoop.RunFrames(2);

        MenuButton("ProfileButton").onClick.Invoke();
        EngineLoop.RunFrames(2);
        MainMenuManager.Instance.profilePanel.OnAchievementsButtonPressed();
        EngineLoop.RunFrames(2);

        AchievementItem[] rows = MainMenuManager.Instance.profilePanel.ProfilePanel[1].GetComponentsInChildren<AchievementItem>();
        // The rows must list every achievement in the order the AchievementManager holds them, not
        // only the ones with progress.
        Assert.Equal(AchievementManager.Instance.Achievements.Select(a => a.AName), rows.Select(r => r.achivementName));
        Assert.Equal("1/1", rows.First(r => r.achivementName == "FirstBlood").achivementValue.text);
        // With 3 kills, the "Killer" row reads "3/100", that is, progress over the target.
        Assert.Equal("3/100", rows.First(r => r.achivementName == "Killer").achivementValue.text);
        Assert.Equal("0/1", rows.First(r => r.achivementName == "Winner").achivementValue.text);
    }

    [Fact]
    public void ClanButtonOpensTheClanPanel()
    {
        ReturningPlayer(game => { });

        // The clan panel is opened by invoking the button's onClick, as a tap would, rather than
        // by calling the panel directly.
        MenuButton("ClanButton").onClick.Invoke();
        EngineLoop.RunFrames(2);

        com.clans.UI.ClanPanel clans = MainMenuManager.Instance.clanPanel;
        Assert.True(clans.gameObject.activeInHierarchy);
        Assert.True(clans.topClanPanel.gameObject.activeInHierarchy);
        // The create-clan button is checked with activeSelf, which is the button's own flag, while
        // the panels are checked with activeInHierarchy.
        Assert.True(clans.headerButtonPanel.createClanButton.gameObject.activeSelf);
    }
    // A player logged in to Facebook opens the in-app shop from the main menu.
    private static InAppPurchaseUI OpenInAppShop(bool facebook)
    {
        // The facebook argument only sets "loggedIn" in the seeded state file. The same user
        // record is written either way.
        Seed("facebook.json", "{\"user\":{\"id\":\"100001\",\"name\":\"Host Player\"},\"loggedIn\":" + (facebook ? "true" : "false") + "}");
        // The shop tests start from 100 cash and 10 gold, which the later sums such as 100 + 20
        // build on.
        ReturningPlayer(game => { game.Cash = 100; game.Gold = 10; });
        MenuButton("InAppButton").onClick.Invoke();
        EngineLoop.RunFrames(2);
        return MainMenuManager.Instance.inAppPurchaseUiPanel;
    }

    private static void Seed(string file, string json)
    {
        // Writes the state file into persistentDataPath before the boot, where the test expects
        // the game to read it.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, file), json);
    }

    private static JArray PurchaseAttempts()
    {
        string file = Path.Combine(Application.persistentDataPath, "purchasing.json");
        // A missing file counts as no attempts, so a shop that never tried to buy reads as an
        // empty array instead of throwing.
        return File.Exists(file) ? (JArray)JObject.Parse(File.ReadAllText(file))["attempts"] : new JArray();
    }

    [Fact]
    public void BuyingAPackFromTheUnpaidStoreFailsAndCreditsNothing()
    {
        InAppPurchaseUI shop = OpenInAppShop(true);
        // When logged in, the buy button shows and the login button is hidden. The next test
        // checks the opposite case.
        Assert.True(shop.buyButton.gameObject.activeSelf);
        Assert.False(shop.loginFb.gameObject.activeSelf);

        shop.BuyButtonPressed();
        EngineLoop.RunSeconds(1f);

        // Exactly one attempt must be recorded, for the pack id "cash5000gold250" with reason
        // "PaymentDeclined", and no currency may be credited.
        JToken attempt = Assert.Single(PurchaseAttempts());
        Assert.Equal("cash5000gold250", (string)attempt["productId"]);
        Assert.Equal("PaymentDeclined", (string)attempt["reason"]);
        Assert.Equal(100, Game.Cash);
        Assert.Equal(10, Game.Gold);
        // A failed payment leaves the shop open, whereas a paid one closes it.
        Assert.True(shop.gameObject.activeSelf);
    }

    [Fact]
    public void WithoutFacebookTheShopOffersTheLoginInsteadOfBuying()
    {
        InAppPurchaseUI shop = OpenInAppShop(false);
        Assert.False(shop.buyButton.gameObject.activeSelf);
        Assert.True(shop.loginFb.gameObject.activeSelf);

        // Buy is pressed even though its button is hidden, to check that the call itself records
        // no purchase attempt.
        shop.BuyButtonPressed();
        EngineLoop.RunSeconds(1f);

        Assert.Empty(PurchaseAttempts());
        Assert.Equal(100, Game.Cash);
    }

    [Fact]
    public void WatchingTheShopsVideoGivesFreeCashAndGold()
    {
        InAppPurchaseUI shop = OpenInAppShop(false);

        shop.OnClaimFreeCashandGold();
        EngineLoop.RunSeconds(1f);
        // The popup text gives the reward. The save is checked only after the popup is closed with
        // No, at 100 + 20 cash and 10 + 5 gold.
        Assert.Equal("You got 20 cash and 5 gold.", MainMenuManager.Instance.popupPanel1.textMessage.text);
        MainMenuManager.Instance.popupPanel1.OnNoButtonClicked();
        EngineLoop.RunSeconds(1f);

        GameData saved = ES2.Load<GameData>("gamedata", Saved);
        Assert.Equal(100 + 20, saved.Cash);
        Assert.Equal(10 + 5, saved.Gold);
    }

    // A store that takes the payment: it hands every purchase straight back as completed (tests only).
    private class PaidStore : IStoreController, IExtensionProvider
    {
        /// <summary>
        /// The listener that receives every purchase.
        /// APaidPurchaseCreditsTheFocusedPackAndClosesTheShop passes IAPurchaser.Instance here.
        /// </summary>
        private readonly IStoreListener listener;

        public PaidStore(IStoreListener listener, IEnumerable<string> ids)
        {
            this.listener = listener;
            // Builds one consumable product per id, priced at one dollar and with a receipt, so
            // that ProcessPurchase gets a product with its fields filled in.
            products = new ProductCollection(ids.Select(id => new Product(new ProductDefinition(id, id, ProductType.Consumable), new ProductMetadata("$1", id, id, "USD", 1m), true, "receipt", "t-" + id)));
        }

        public ProductCollection products { get; private set; }

        public void InitiatePurchase(Product product)
        {
            // Calls ProcessPurchase in the same call, so the purchase result is already there when
            // InitiatePurchase returns.
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public void InitiatePurchase(string productId)
        {
            // WithID looks the product up in the collection built by the constructor, so an id
            // that was not passed in there reaches the call above as null.
            InitiatePurchase(products.WithID(productId));
        }

        public void ConfirmPendingPurchase(Product product)
        {
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            // Returns null for every extension type, so callers get no store extension from this
            // store.
            return default(T);
        }
    }

    [Fact]
    public void APaidPurchaseCreditsTheFocusedPackAndClosesTheShop()
    {
        InAppPurchaseUI shop = OpenInAppShop(true);
        IAPurchaser purchaser = IAPurchaser.Instance;
        // The store is built from the purchaser's own currency pack ids, so every pack the shop
        // can offer has a product.
        PaidStore store = new PaidStore(purchaser, purchaser.currencyPacks.Select(pack => pack.StoreSpecificProductID));
        // The same object is passed as both the controller and the extension provider when the
        // purchaser is initialized.
        purchaser.OnInitialized(store, store);
        // the pack list's focus moves to the ten dollar pack
        shop.MotoGameObject(shop.GetComponentsInChildren<InAppPurchaseItem>().First(item => item.InAppValue == InAppType.TenDoller).gameObject);

        // The pack focused just before this is the ten dollar one, and buying it must add 80000
        // cash and 4000 gold on top of the 100 and 10 seeded.
        shop.BuyButtonPressed();
        EngineLoop.RunSeconds(1f);

        Assert.Equal(100 + 80000, Game.Cash);
        Assert.Equal(10 + 4000, Game.Gold);
        GameData saved = ES2.Load<GameData>("gamedata", Saved);
        Assert.Equal(100 + 80000, saved.Cash);
        Assert.Equal(10 + 4000, saved.Gold);
        Assert.False(shop.gameObject.activeSelf);
    }

    [Fact]
    public void BuyingAnOutfitThenEquippingItDressesThePlayer()
    {
        // Cash is 50000 + 7, and the test expects 7 left after the buy, so the outfit costs 50000.
        ReturningPlayer(game => game.Cash = 50000 + 7);
        MainMenuManager.Instance.OnEquipmentSelectButtonPressed();
        EngineLoop.RunSeconds(3f);
        Equipments equipment = MainMenuManager.Instance.equipmentPanel;
        equipment.PlayerSelectButton("MilitiaCommando");
        // The outfit is not owned yet, so the buy button is shown. After the purchase it hides and
        // the equip button shows.
        Assert.True(equipment.buyButton.gameObject.activeSelf);

        equipment.OnPressedBuyPlayerButton();
        EngineLoop.RunSeconds(1f);
        MainMenuManager.Instance.popupPanel1.OnYesButtonClicked();
        EngineLoop.RunSeconds(1f);

        Assert.Equal(7, Game.Cash);
        Assert.True(Game.Unlockplayer.Contains("MilitiaCommando"));
        Assert.False(equipment.buyButton.gameObject.activeSelf);
        Assert.True(equipment.equipedButton.gameObject.activeSelf);
        equipment.EquipedButtonPressed();
        EngineLoop.RunSeconds(1f);
        GameData saved = ES2.Load<GameData>("gamedata", Saved);
        Assert.Equal("MilitiaCommando", saved.equipedPlayerName);
        Assert.True(saved.Unlockplayer.Contains("MilitiaCommando"));

        // Closing the equipment screen must deactivate its own GameObject within two frames.
        equipment.DisableInUi();
        EngineLoop.RunFrames(2);
        Assert.False(equipment.gameObject.activeSelf);
    }

    [Fact]
    public void RentingALockedGunUnlocksAndEquipsItForAnHour()
    {
        // Cash is the rent price + 3, so renting leaves 3.
        int rent = Weapon("KrissVector").weaponUnlockParameters.rentPrice;
        ReturningPlayer(game => game.Cash = rent + 3);
        GunSelectScript guns = SelectPrimaryGun("KrissVector");
        // For a locked gun, the test expects the button at index 0 hidden and the one at index 3
        // shown.
        Assert.False(guns.gunSelectBtn[0].gameObject.activeSelf);
        Assert.True(guns.gunSelectBtn[3].gameObject.activeSelf);

        guns.OnClickRentitButton();
        EngineLoop.RunSeconds(1f);
        MainMenuManager.Instance.popupPanel1.OnYesButtonClicked();
        EngineLoop.RunSeconds(1f);

        Assert.Equal(3, Game.Cash);
        GameData saved = ES2.Load<GameData>("gamedata", Saved);
        Assert.True(saved.Unlockgun.Contains("KrissVector"));
        Assert.True(saved.RentgunsList.Contains("KrissVector"));
        Assert.Equal("KrissVector", saved.equipedPrimaryGunName);
        // The rented gun becomes the primary while preEquipedPrimaryGunName keeps a different gun.
        Assert.NotEqual("KrissVector", saved.preEquipedPrimaryGunName);
        // The expiry is stored under "unlocktime" plus the gun name. Between 55 and 60 minutes
        // left means about an hour, with the time the test took already allowed for.
        TimeSpan left = DataManager.Instance.LoadData<DateTime>("unlocktime" + "KrissVector") - DateTime.UtcNow;
        Assert.InRange(left.TotalMinutes, 55, 60);
    }

    [Fact]
    public void ATrialAfterTheVideoPlaysTheGunInTheOfflineMatch()
    {
        ReturningPlayer(game => { });
        GunSelectScript guns = SelectPrimaryGun("KrissVector");

        guns.OnTakeTrialButtonClicked();
        // Twelve seconds of engine time cover the video and the load of the offline match scene.
        EngineLoop.RunSeconds(12f);

        Assert.Equal("corridors", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal("KrissVector", GameManager.Instance.LocalPlayer.weaponManager.currentWeaponName);
        // A trial lets the player use the gun in the match without adding it to the unlocked guns.
        Assert.False(Game.Unlockgun.Contains("KrissVector"));
    }

    [Fact]
    public void WithoutAVideoTheTrialCostsGold()
    {
        // The state file reports that no video can be shown, so the trial offers to charge gold
        // instead.
        Seed("heyzap.json", "{\"noFill\":true}");
        ReturningPlayer(game => game.Gold = 25);
        GunSelectScript guns = SelectPrimaryGun("KrissVector");

        guns.OnTakeTrialButtonClicked();
        EngineLoop.RunSeconds(1f);
        Assert.Equal("Try again later or pay 10 Gold.", MainMenuManager.Instance.popupPanel1.textMessage.text);
        // The scene is still the main menu while the popup waits for an answer.
        Assert.Equal("Mainmenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        MainMenuManager.Instance.popupPanel1.OnPayButtonClicked();
        EngineLoop.RunSeconds(2f);

        // The trial costs 10 gold: 25 seeded minus 10 leaves 15, and the match scene loads after
        // payment.
        Assert.Equal(15, Game.Gold);
        Assert.Equal("corridors", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }
}
