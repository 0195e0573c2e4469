// The shop and achievements of the main menu as the scene holds them, built in code from the game's data:
// the gun select panel (a button per weapon of the weapon table, by category), the equipment panel (a button
// per outfit), the in-app shop (a pack per in-app type), the profile with a row per achievement of the
// achievements list, the menu's shared popup, and the main menu's profile, clan and in-app shop buttons.
// The previews the shop loads (guns, the outfit) are blank art.
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Script.AchievementManagers;
using Ixnenor.MazeMilitia.Gameplaycode;
using Newtonsoft.Json;
using torrelio.ui.mazemilitia;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public static class Shop
{
    static readonly string[] Categories = { "Primary", "Secondary", "Explosive" };
    // The explosives the main menu counts by index (MainMenuManager.weaponUpgrader): [0] grenades, [1] remoters.
    static readonly string[] CountedExplosives = { "FragGrenade", "RemoteC4" };

    public static void MainmenuObjects()
    {
        Popup();
        GunSelectScript guns = GunSelect();
        MainMenuManager menu = SceneObject<MainMenuManager>();
        menu.weaponUpgrader = CountedExplosives.Select(name => guns.ExplosiveButtons.First(b => b.name == name).GetComponent<GunWeaponUpgrader>()).ToList();
        Equipment(menu.weaponUpgrader.Count);
        Profile();
        // the main menu's buttons that open a panel straight from the inspector
        MenuButton(menu, "ProfileButton", () => MainMenuManager.Instance.profilePanel.gameObject.SetActive(true));
        MenuButton(menu, "ClanButton", () => MainMenuManager.Instance.clanPanel.gameObject.SetActive(true));
        menu.inAppPurchaseUiPanel = InAppShop();
        MenuButton(menu, "InAppButton", () => MainMenuManager.Instance.inAppPurchaseUiPanel.EnableInUI());
        // the gun trial's watcher lives on with the menu's root (StartScreenUIManager keeps itself across
        // scenes): it hands the gun to the trial match's player and sees the menu come back
        SceneObject<TakeTrial>().transform.SetParent(SceneObject<StartScreenUIManager>().transform, false);
        Art();
    }

    // The menu's shared popup: its body first (the popup scales child 0), buttons with their labels.
    static void Popup()
    {
        PopupPanel1 popup = Scenes.Add<PopupPanel1>(false);
        Scenes.Child<RectTransform>(popup, "Body");
        Wire(popup);
        FlashAnimation flash = popup.gameObject.AddComponent<FlashAnimation>();
        flash.callOnEnable = false;
        Wire(flash);
    }

    // The gun select panel: per category a scroll snap whose content holds a slot per weapon, each with the
    // weapon's button (named after the weapon; icon, name, shield or count, lock) and its upgrader and timers.
    static GunSelectScript GunSelect()
    {
        GunSelectScript select = Scenes.Add<GunSelectScript>(false);
        select.gunSelectPanel = Categories.Select(c => Scenes.Child<RectTransform>(select, c + "Panel").gameObject).ToArray();
        select.horizontalScrollSnap = new HorizontalScrollSnap[Categories.Length];
        List<Button> buttons = new List<Button>();
        List<Button> explosives = new List<Button>();
        for (int k = 0; k < Categories.Length; k++)
        {
            select.horizontalScrollSnap[k] = Scenes.Child<HorizontalScrollSnap>(select.gunSelectPanel[k].transform, "ScrollSnap");
            SortingGunsButton sorting = Scenes.Child<SortingGunsButton>(select.horizontalScrollSnap[k], "Content");
            foreach (WeaponUpgradeData weapon in WeaponUpgradeDataHolder.Instance.weaponUpgradeDataList.Where(w => w.weaponCategory.ToString() == Categories[k]))
            {
                Button button = WeaponButton(Scenes.Child<RectTransform>(sorting, weapon.name + "Slot"), weapon.name, Categories[k] == "Explosive");
                button.gameObject.AddComponent<GunWeaponUpgrader>();
                button.gameObject.AddComponent<CheckRentTimer>();
                button.gameObject.AddComponent<CheckUpgradeTimer>();
                sorting.gunButtons.Add(button);
                buttons.Add(button);
                if (Categories[k] == "Explosive")
                {
                    explosives.Add(button);
                }
                WeaponUpgradeParameters stats = weapon.defaultParameters;
                select.gunClassInfo.Add(Categories[k]);
                select.gunInfo.Add("Damage " + stats.damage + ", range " + stats.range + ", clip " + stats.clipsize);
            }
        }
        select.gunsButtons = buttons.ToArray();
        select.ExplosiveButtons = explosives.ToArray();
        select.specialGuns = buttons.Where(b => b.name.StartsWith("Special", StringComparison.Ordinal)).ToArray();
        select.gunText = new[] { "Class", "Info", "Category", "UpgradePrice", "Price", "RentPrice", "UpgradeLevel", "FreeUpgrade" }
            .Select(name => Scenes.Child<Text>(Scenes.Child<RectTransform>(select, name), "Text")).ToArray();
        select.gunSelectBtn = new[] { "Buy", "Equip", "Upgrade", "Rent", "Trial", "UpgradeTimer", "PayGold" }.Select(name => Labelled(select, name)).ToArray();
        select.selectCalagoryButton = new[] { Labelled(select, "PrimaryCategory"), Labelled(select, "SecondaryCategory") };
        select.damageSlider = new[] { Scenes.Child<Slider>(select, "Damage"), Scenes.Child<Slider>(select, "NextDamage") };
        select.fireRateSlider = new[] { Scenes.Child<Slider>(select, "FireRate"), Scenes.Child<Slider>(select, "NextFireRate") };
        // the purchase banner: gun image, gun name, badge, and its flash
        select.gunPurchasePanel = Scenes.Child<RectTransform>(select, "GunPurchase").gameObject;
        Scenes.Child<Image>(select.gunPurchasePanel.transform, "Gun");
        Scenes.Child<Text>(select.gunPurchasePanel.transform, "Name");
        Scenes.Child<Image>(select.gunPurchasePanel.transform, "Badge");
        Wire(select.gunPurchasePanel.AddComponent<FlashAnimation>());
        select.gunPurchasePanel.SetActive(false);
        Wire(select);
        return select;
    }

    static Button WeaponButton(Component slot, string name, bool explosive)
    {
        Button button = Scenes.Child<Button>(slot, name);
        button.image = button.gameObject.AddComponent<Image>();
        Scenes.Child<Image>(button, "Icon");
        Scenes.Child<Text>(button, "Name").text = name;
        if (explosive)
        {
            Scenes.Child<Text>(button, "Count");
        }
        else
        {
            Scenes.Child<Image>(button, "Shield");
        }
        Scenes.Child<RectTransform>(button, "Lock");
        return button;
    }

    // The equipment panel: the medkit popup, counts (medkits, then each counted explosive), a button per outfit
    // of the outfit data; the panel keeps a fifth button in a strip of its own (Equipments.OnDisable shows
    // PlayerButtons[4]'s parent), so the buttons past the data's outfits stand there locked, with no outfit.
    static void Equipment(int explosives)
    {
        Equipments equipment = Scenes.Add<Equipments>(false);
        equipment.medkitPopup = Scenes.Child<RectTransform>(equipment, "MedkitPopup").gameObject;
        Scenes.Child<RectTransform>(equipment.medkitPopup.transform, "Body");
        equipment.medkitPopup.SetActive(false);
        equipment.equipmentTexts = Enumerable.Range(0, explosives + 1).Select(i => Scenes.Child<Text>(equipment, "Count" + i)).ToArray();
        equipment.playerNameNInformation = new[] { Scenes.Child<Text>(equipment, "PlayerName"), Scenes.Child<Text>(equipment, "PlayerInfo") };
        RectTransform outfits = Scenes.Child<RectTransform>(equipment, "Outfits");
        RectTransform more = Scenes.Child<RectTransform>(equipment, "MoreOutfits");
        List<string> names = PlayerUpgradeDataHolder.Instance.playerUpgradeDataList.Select(outfit => outfit.name).ToList();
        equipment.PlayerButtons = names.Concat(Enumerable.Range(names.Count, Math.Max(0, 5 - names.Count)).Select(i => "Locked" + i)).Select((name, i) =>
        {
            Button button = Scenes.Child<Button>(i < 4 ? outfits : more, name);
            button.image = button.gameObject.AddComponent<Image>();
            Scenes.Child<Image>(button, "Icon");
            Scenes.Child<RectTransform>(button, "Lock");
            button.interactable = i < names.Count;
            return button;
        }).ToArray();
        Wire(equipment);
    }

    // The in-app shop: a pack per InAppType in its scroll list (the list's focus picks the pack the buy button
    // buys), the buy and Facebook login buttons.
    static InAppPurchaseUI InAppShop()
    {
        InAppPurchaseUI shop = Scenes.Add<InAppPurchaseUI>(false);
        shop.buyButton = Labelled(shop, "Buy");
        shop.loginFb = Labelled(shop, "LoginFacebook");
        Magnification packs = Scenes.Child<Magnification>(shop, "Packs");
        packs.InAppPurchseScript = shop;
        packs.horizontalScrollSnap = packs.gameObject.AddComponent<HorizontalScrollSnap>();
        packs.Buttons = Enum.GetValues(typeof(InAppType)).Cast<InAppType>().Select(type =>
        {
            InAppPurchaseItem pack = Scenes.Child<InAppPurchaseItem>(packs, type.ToString());
            pack.InAppValue = type;
            pack.gameObject.AddComponent<Image>();
            return pack.gameObject;
        }).ToArray();
        return shop;
    }

    // The profile: statistics and achievements panels, their four tab buttons, the unlocked-gun strip (a child
    // per weapon), and a row per achievement of the achievements list.
    static void Profile()
    {
        ProfileScript profile = Scenes.Add<ProfileScript>(false);
        GameObject statistics = Scenes.Child<RectTransform>(profile, "Statistics").gameObject;
        Wire(statistics.AddComponent<PlayerProfileStatistics>());
        AchivementsValueSet achievements = Scenes.Child<AchivementsValueSet>(profile, "Achievements");
        profile.ProfilePanel = new[] { statistics, achievements.gameObject };
        profile.Buttons = new[] { "Statistics", "Achievements", "StatisticsHover", "AchievementsHover" }.Select(name => Labelled(profile, name + "Tab")).ToArray();
        profile.UnlockGunSlider = Scenes.Child<ScrollRect>(profile, "UnlockedGuns");
        profile.UnlockGunSlider.content = Scenes.Child<RectTransform>(profile.UnlockGunSlider, "Content");
        foreach (WeaponUpgradeData weapon in WeaponUpgradeDataHolder.Instance.weaponUpgradeDataList)
        {
            Scenes.Child<Image>(profile.UnlockGunSlider.content, weapon.name);
        }
        string list = Resources.Load<TextAsset>("Achievements").text;
        foreach (Achievement achievement in JsonConvert.DeserializeObject<List<Achievement>>(list))
        {
            AchievementItem row = Scenes.Child<AchievementItem>(achievements, achievement.AName);
            row.achivementName = achievement.AName;
            row.achivementSlider = Scenes.Child<Slider>(row, "Progress");
            row.achivementValue = Scenes.Child<Text>(row, "Value");
        }
        achievements.gameObject.SetActive(false);
        Wire(profile);
    }

    static void MenuButton(MainMenuManager menu, string name, UnityEngine.Events.UnityAction open)
    {
        Labelled(menu.mainmenuPanels[1].transform, name).onClick.AddListener(open);
    }

    // Blank art the shop shows: the flash frames' atlases, a preview per weapon and the outfit preview (a
    // PlayerConfig the outfits dress, with nothing to highlight).
    static void Art()
    {
        foreach (string atlas in new[] { "GUI/FlashAnimation", "GUI/FlashAnimation1" })
        {
            Resources.AddPrefab(atlas, () => new GameObject(atlas).AddComponent<Atlas>().gameObject);
        }
        foreach (WeaponUpgradeData weapon in WeaponUpgradeDataHolder.Instance.weaponUpgradeDataList)
        {
            string name = weapon.name;
            Resources.AddPrefab("Guns/" + name, () => new GameObject(name));
        }
        Resources.AddPrefab("Players/StandardOutfit", () =>
        {
            GameObject player = new GameObject("StandardOutfit");
            player.AddComponent<PlayerConfig>().allAccessories = new GameObject("Accessories").transform;
            player.GetComponent<PlayerConfig>().allAccessories.SetParent(player.transform, false);
            player.AddComponent<PlayerHighlighter>().highlighter = new GameObject("Highlighter");
            player.GetComponent<PlayerHighlighter>().highlighter.transform.SetParent(player.transform, false);
            return player;
        });
    }

    static T SceneObject<T>() where T : Component
    {
        return Scenes.Built<T>();
    }

    static Button Labelled(Component parent, string name)
    {
        Button button = Scenes.Child<Button>(parent, name);
        button.image = button.gameObject.AddComponent<Image>();
        Scenes.Child<Text>(button, "Label");
        return button;
    }

    // Each empty inspector reference of a Unity type gets a child object (a button with its label); the
    // game's own panels are left to the scene's fill, which shares one per type.
    static void Wire(Component component)
    {
        Scenes.Fill(component, field => field.FieldType.Assembly != typeof(GameObject).Assembly
            || !(field.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(field.FieldType)) ? null
            : field.FieldType == typeof(Button) ? Labelled(component, field.Name) : Scenes.New(field.FieldType, field.Name, component.transform));
    }
}
