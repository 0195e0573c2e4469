// The main menu's Profile part (settings, name entry, share card, news feed and recommended item, the
// update/no-internet popup): the scene data it needs, built in code.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using torrelio.ui.mazemilitia;

public static class Profile
{
    public const string NotificationPath = "GUI/NewsFeedNotification";

    public static void MainmenuObjects()
    {
        MainMenuManager menu = Root<MainMenuManager>();

        // the settings panel's toggles and sliders; the region row hides as a whole while connected
        SettingScript settings = Root<SettingScript>();
        settings.checkBoxSprites = Many<Image>(settings, "CheckBox", 6);
        settings.SettingSliders = Many<Slider>(settings, "Slider", 2);
        foreach (Slider slider in settings.SettingSliders)
        {
            slider.maxValue = 10;
        }
        settings.sliderValueText = Many<Text>(settings, "SliderValue", 2);
        Transform regionRow = Scenes.Child<RectTransform>(settings, "RegionRow");
        settings.regionSelectDropdown.transform.SetParent(regionRow, false);

        // the name entry popup and the share card
        EnterNamePopup enterName = Scenes.Add<EnterNamePopup>(false);
        Scenes.Child<RectTransform>(enterName, "Window");
        // its OK saves the typed name (the tutorial's end adds its own step after)
        enterName.okBtn = Scenes.Child<Button>(enterName, "okBtn");
        enterName.okBtn.onClick.AddListener(enterName.OnUpdateUserDisaplyName);
        ScreenShot card = Scenes.Add<ScreenShot>(false);
        card.unlockedGunsImage = Many<Image>(card, "UnlockedGun", 6);
        foreach (Image image in card.unlockedGunsImage)
        {
            image.gameObject.SetActive(false);
        }
        // the profile panel's share button opens the card
        Scenes.Child<Button>(Root<ProfileScript>(), "ShareButton").onClick.AddListener(() => card.gameObject.SetActive(true));

        // the recommended gun on the main panel
        MainMenuRecommendItem recommended = Scenes.Add<MainMenuRecommendItem>();
        recommended.transform.SetParent(menu.mainmenuPanels[1].transform, false);

        // the news feed: four remote news slides, their dots, and the notification rows
        NewsFeedPanel feed = Scenes.Add<NewsFeedPanel>(false);
        feed.slidePanel = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            NewsScreens news = Scenes.Add<NewsScreens>();
            news.newsScreen = i + 1;
            news.gameObject.AddComponent<Image>();
            news.transform.SetParent(feed.transform, false);
            feed.slidePanel[i] = news.gameObject;
        }
        feed.panelSlider = Many<Image>(feed, "SlideDot", 4);
        Resources.AddPrefab(NotificationPath, Notification);
        feed.notificationPrefab = Resources.Load<GameObject>(NotificationPath);

        // the profile panel and the generic popup (PopupPanel1) are built with the shop (host/Shop.cs);
        // the start's popup asks for an update or for the internet
        Scenes.Add<NoInternetPopup>(false, typeof(UpdateCheckerPopUp)).GetComponent<UpdateCheckerPopUp>().playStoreURL =
            "https://store.example/app";
    }

    // A row of the news feed: heading, description, the Go button (caption, watch icon) and the picture.
    static GameObject Notification()
    {
        GameObject row = new GameObject("Notification");
        Scenes.Child<Text>(row.transform, "Heading");
        Scenes.Child<Text>(row.transform, "Description");
        Button go = Scenes.Child<Button>(row.transform, "Go");
        Scenes.Child<Text>(go, "Caption");
        Scenes.Child<Image>(go, "WatchIcon");
        Scenes.Child<Image>(row.transform, "Picture");
        return row;
    }

    // A component of the scene being built (added by another part), found among its top objects; null if none.
    static T Root<T>() where T : Component
    {
        return Scenes.Built<T>();
    }

    static T[] Many<T>(Component parent, string name, int count) where T : Component
    {
        return Enumerable.Range(0, count).Select(i => Scenes.Child<T>(parent, name + i)).ToArray();
    }
}
