// The scenes and prefabs that a Unity project holds as assets, built in code: each scene is the set of
// objects whose Awake/Start begin that part of the game; their inspector references are filled by one
// generic step (a null serialized field of a UnityEngine.Object type gets a fresh object of its type).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Ixnenor.MazeMilitia.Gameplaycode;
using torrelio.ui.mazemilitia;
using com.ixnenor.mazemilitia;
using Assets.Script.AchievementManagers;
using com.clans.server;
using com.clans.support;

public static class Scenes
{
    public const string CryptoKey = "host-crypto-key";
    public const string SavePassword = "host-save-password";
    static readonly Dictionary<Type, Component> built = new Dictionary<Type, Component>();
    static readonly List<KeyValuePair<GameObject, bool>> roots = new List<KeyValuePair<GameObject, bool>>();
    static GameServerStandIn.GameServer server;
    static Transform under;
    public static GameServerStandIn.GameServer Server => server;
    // Sprite atlases are art: blank ones stand at the paths the game loads.
    static readonly string[] Atlases =
    {
        "GUI/MultiPlayer/CommonUI", "GUI/MultiPlayer/PlayerList", "GUI/GunWeapons", "GUI/GunSelectCommonUi", "GUI/ScoreBoard",
        "GUI/NewsFeed", "GUI/LeaderBoard", "GUI/DailyBonusUi", "GUI/Medal/Medal1", "GUI/Medal/Medal2", "GUI/Medal/Medal3",
        "GUI/Medal/Medal4", "GUI/Medal/Medal5", "GUI/Medal/Medal6", "GUI/Medal/Medal7"
    };

    public static void Register()
    {
        if (server == null)
        {
            server = new GameServerStandIn.GameServer(CryptoKey, 0);
            server.Start();
        }
        SceneManager.AddScene("Start", () => Build(Start));
        SceneManager.AddScene("Mainmenu", () => Build(Mainmenu));
        foreach (string atlas in Atlases)
        {
            Resources.AddPrefab(atlas, () => new GameObject(atlas).AddComponent<Atlas>().gameObject);
        }
        Gameplay.Register();
        Weapons.Register();
        Hud.Register();
        Lan.Register();
        Online.Register();
    }

    public static void Boot()
    {
        SceneManager.LoadScene("Start");
    }

    public static void Stop()
    {
        server.Stop();
        server = null;
    }

    // The first scene: the logo and loading screen, and the managers that live on from it.
    static void Start()
    {
        Server settings = Add<Server>();
        settings.serverURL = server.BaseUrl;
        settings.cryptoKey = CryptoKey;
        Add<AWSManager>(true, typeof(AWSCognitoDatabaseManager));
        Add<torrelio.ui.mazemilitia.DataManager>().ePassword = SavePassword;
        Add<AudioManager>();
        Loading();
        torrelio.ui.mazemilitia.InternetTime time = Add<torrelio.ui.mazemilitia.InternetTime>(false);
        time.useInternetTime = true;
        time.timeURL = server.TimeUrl;
        Add<LogoVideoPlayer>().internetTime = time.gameObject;
    }

    // The main menu: its managers and panels, as the game's code reaches them.
    // The menu's UI and managers sit under the StartScreenUIManager, which lives on across scene loads and
    // destroys the copy that a reloaded main menu brings.
    static void Mainmenu()
    {
        under = Add<StartScreenUIManager>(true, typeof(StartScreenUIEventRegister)).transform;
        Add<torrelio.ui.mazemilitia.DataManager>().ePassword = SavePassword;
        Add<Ixnenor.MazeMilitia.Gameplaycode.DataManager>();
        Add<CurrencyManager>();
        Add<GameModeManager>();
        Add<UpdateChecker>();
        Loading();
        Add<ScreenFader>();
        Add<AtlasManager>();
        Add<SpriteManager>();
        Add<MyFB>();
        Add<FireBaseHandler>();
        Add<com.ixnenor.mazemilitia.NetworkManager>();
        Add<PhotonLauncher>();
        SendToDB sendToDB = Add<SendToDB>();
        Clans.Configure(Add<ClanManager>(), Add<UserManager>(), sendToDB);
        Add<ClanTimer>();
        Add<com.clans.facebook.FBClanRequestReader>();
        Add<com.clans.photon.NetworkManager>();
        Add<FBAppRequestReader>();
        Add<FBAppRequestDelete>();
        Add<TakeTrial>();
        Add<TimerConnection>(false);
        Add<AchievementManager>(false, typeof(AchievementMediator));
        Add<PrefabManager>();
        Add<IAPurchaser>();
        Add<com.ixnenor.mazemilitia.UIManager>();
        com.clans.UI.UIManager clanUi = Clans.BuildPanel(under);
        built[typeof(com.clans.UI.UIManager)] = clanUi;
        built[clanUi.clanPanel.GetType()] = clanUi.clanPanel;
        SettingScript settings = Add<SettingScript>(false);
        settings.regionSelectDropdown = Child<UnityEngine.UI.Dropdown>(settings, "Region");
        settings.regionSelectDropdown.AddOptions(new List<string> { "ASIA", "EUROPE" });
        settings.regionSelectDropdown.onValueChanged.AddListener(region => settings.OnRegionSelect());
        Add<InGamePlayUi>(false, typeof(Canvas));
        InviteButton invite = Add<InviteButton>(false);
        invite.requestText = Child<UnityEngine.UI.Text>(invite, "RequestText");
        invite.requestText.gameObject.AddComponent<ShakingAnimation>();
        MainMenuManager menu = Add<MainMenuManager>(false);
        menu.mainmenuPanels = new[] { new GameObject("MultiplayerPanel"), new GameObject("MainPanel") };
        foreach (GameObject panel in menu.mainmenuPanels)
        {
            panel.transform.SetParent(menu.transform, false);
        }
        Add<StartGameUI>();
        Shop.MainmenuObjects();
        Bonuses.MainmenuObjects();
        Profile.MainmenuObjects();
        Social.MainmenuObjects();
        Lan.MainmenuObjects();
        Online.MainmenuObjects();
        // these two keep themselves across scene loads
        Transform ui = under;
        under = null;
        Add<HeyzapAdManager>();
        Add<NativeSettingApp>();
        under = ui;
    }

    // The loading screen, with the logos it shows for the loading sets past the sixth.
    static void Loading()
    {
        LoadingPanel loading = Add<LoadingPanel>(false);
        for (int i = 0; i < 6; i++)
        {
            loading.loadingScreenLogo.Add(Child<UnityEngine.UI.Image>(loading, "Logo" + i));
        }
    }

    // Builds a scene: the objects that compose adds are made inactive, their references filled, then
    // each is activated in order (Awake runs then), as Unity loads a scene's serialized objects.
    public static void Build(Action compose)
    {
        built.Clear();
        roots.Clear();
        under = null;
        compose();
        foreach (KeyValuePair<GameObject, bool> root in roots.ToList())
        {
            foreach (Component component in root.Key.GetComponents<Component>())
            {
                Fill(component, 0);
            }
        }
        foreach (KeyValuePair<GameObject, bool> root in roots.OrderBy(r => r.Key.transform.parent == null))
        {
            root.Key.SetActive(root.Value);
        }
    }

    // A scene object holding a component of type T (and any others given); an inactive one stays so
    // until the game opens it.
    public static T Add<T>(bool active = true, params Type[] others) where T : Component
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        go.transform.SetParent(under, false);
        roots.Add(new KeyValuePair<GameObject, bool>(go, active));
        foreach (Type type in new[] { typeof(T) }.Concat(others))
        {
            built[type] = go.AddComponent(type);
        }
        return (T)built[typeof(T)];
    }

    // A scene object that another part of the host has made (inactive): activated with the others.
    public static void Add(Component made)
    {
        roots.Add(new KeyValuePair<GameObject, bool>(made.gameObject, true));
    }

    // The scene object of type T that the scene being built holds, or null.
    public static T Built<T>() where T : Component
    {
        Component component;
        return built.TryGetValue(typeof(T), out component) ? (T)component : null;
    }

    static Transform Holder(string name)
    {
        Transform holder = new GameObject(name + " holder").transform;
        holder.SetParent(under, false);
        return holder;
    }

    // A child object of parent named name: the object, its transform or a component of type T on it.
    public static T Child<T>(Component parent, string name) where T : UnityEngine.Object
    {
        return (T)New(typeof(T), name, parent.transform);
    }

    static void Fill(Component component, int depth)
    {
        Fill(component, field => Fresh(field.FieldType, field.Name, component.transform, depth), depth);
    }

    // The one fill of a component's inspector references: each serialized field (public or [SerializeField],
    // not [NonSerialized]) of a UnityEngine.Object type it can hold, left null, gets what make gives for it
    // (null leaves it empty); plain [Serializable] objects inside are filled too.
    public static void Fill(object target, Func<FieldInfo, UnityEngine.Object> make, int depth = 0)
    {
        for (Type t = target.GetType(); t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
        {
            foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if ((!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) || field.IsNotSerialized)
                {
                    continue;
                }
                object value = field.GetValue(target);
                if (typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType))
                {
                    if (!field.FieldType.IsAbstract && (UnityEngine.Object)value == null)
                    {
                        field.SetValue(target, make(field) ?? value);
                    }
                }
                else if (value != null && field.FieldType.IsClass && (field.FieldType.Attributes & TypeAttributes.Serializable) != 0 && depth < 3
                    && !(value is System.Collections.IEnumerable))
                {
                    Fill(value, make, depth + 1);
                }
            }
        }
    }

    // A new child object of parent named name: the object, its transform or a component of type on it (none
    // for another type).
    public static UnityEngine.Object New(Type type, string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return type == typeof(GameObject) ? (UnityEngine.Object)go : type == typeof(Transform) ? go.transform
            : typeof(Component).IsAssignableFrom(type) ? go.AddComponent(type) : null;
    }

    static UnityEngine.Object Fresh(Type type, string name, Transform parent, int depth)
    {
        if (type == typeof(GameObject) || type == typeof(Transform))
        {
            return New(type, name, parent);
        }
        if (typeof(Component).IsAssignableFrom(type))
        {
            Component existing;
            if (built.TryGetValue(type, out existing))
            {
                return existing;
            }
            if (type.Assembly.Equals(typeof(GameObject).Assembly) || depth < 3)
            {
                // a panel or helper of the game's own stands in a holder of its own at the scene's top
                // and stays closed until the game opens it; a Unity component sits under its owner
                GameObject go = new GameObject(name);
                bool own = !type.Assembly.Equals(typeof(GameObject).Assembly);
                if (own)
                {
                    go.SetActive(false);
                }
                go.transform.SetParent(own ? Holder(name) : parent, false);
                Component component = go.AddComponent(type);
                if (component is UnityEngine.UI.Selectable)
                {
                    // a button shows an image and, like a dropdown, a label in its first child
                    go.AddComponent<UnityEngine.UI.Image>();
                    UnityEngine.UI.Text label = Child<UnityEngine.UI.Text>(component, "Label");
                    if (component is UnityEngine.UI.Dropdown)
                    {
                        ((UnityEngine.UI.Dropdown)component).captionText = label;
                    }
                }
                if (own)
                {
                    built[type] = component;
                    Fill(component, depth + 1);
                }
                return component;
            }
            return null;
        }
        if (typeof(ScriptableObject).IsAssignableFrom(type))
        {
            return ScriptableObject.CreateInstance(type);
        }
        UnityEngine.Object placeholder = (UnityEngine.Object)Activator.CreateInstance(type, true);
        placeholder.name = name;
        return placeholder;
    }
}
