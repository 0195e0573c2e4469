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

public static class Scenes
{
    public const string CryptoKey = "host-crypto-key";
    static readonly Dictionary<Type, Component> built = new Dictionary<Type, Component>();
    static readonly List<KeyValuePair<GameObject, bool>> roots = new List<KeyValuePair<GameObject, bool>>();
    static GameServerStandIn.GameServer server;

    public static void Register()
    {
        server = new GameServerStandIn.GameServer(CryptoKey, 0);
        server.Start();
        SceneManager.AddScene("Start", () => Build(Start));
    }

    public static void Boot()
    {
        SceneManager.LoadScene("Start");
    }

    public static void Stop()
    {
        server.Stop();
    }

    // The first scene: the logo and loading screen, and the managers that live on from it.
    static void Start()
    {
        Server settings = Add<Server>();
        settings.serverURL = server.BaseUrl;
        settings.cryptoKey = CryptoKey;
        Add<AWSManager>();
        Add<torrelio.ui.mazemilitia.DataManager>();
        Add<AudioManager>();
        Add<LoadingPanel>(false);
        torrelio.ui.mazemilitia.InternetTime time = Add<torrelio.ui.mazemilitia.InternetTime>(false);
        time.useInternetTime = true;
        time.timeURL = server.TimeUrl;
        Add<LogoVideoPlayer>().internetTime = time.gameObject;
    }

    // Builds a scene: the objects that compose adds are made inactive, their references filled, then
    // each is activated in order (Awake runs then), as Unity loads a scene's serialized objects.
    static void Build(Action compose)
    {
        built.Clear();
        roots.Clear();
        compose();
        foreach (KeyValuePair<GameObject, bool> root in roots.ToList())
        {
            foreach (Component component in root.Key.GetComponents<Component>())
            {
                Fill(component, 0);
            }
        }
        foreach (KeyValuePair<GameObject, bool> root in roots)
        {
            root.Key.SetActive(root.Value);
        }
    }

    // A scene object holding one component of type T; an inactive one stays so until the game opens it.
    public static T Add<T>(bool active = true) where T : Component
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        roots.Add(new KeyValuePair<GameObject, bool>(go, active));
        T component = (T)go.AddComponent(typeof(T));
        built[typeof(T)] = component;
        return component;
    }

    static void Fill(Component component, int depth)
    {
        Fill(component, component.GetType(), component.transform, depth);
    }

    // A serialized field: public or [SerializeField]; plain [Serializable] objects inside are filled too.
    static void Fill(object target, Type type, Transform parent, int depth)
    {
        for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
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
                        field.SetValue(target, Fresh(field.FieldType, field.Name, parent, depth));
                    }
                }
                else if (value != null && field.FieldType.IsClass && (field.FieldType.Attributes & TypeAttributes.Serializable) != 0 && depth < 3
                    && !(value is System.Collections.IEnumerable))
                {
                    Fill(value, field.FieldType, parent, depth + 1);
                }
            }
        }
    }

    static UnityEngine.Object Fresh(Type type, string name, Transform parent, int depth)
    {
        if (type == typeof(GameObject) || type == typeof(Transform))
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return type == typeof(GameObject) ? (UnityEngine.Object)go : go.transform;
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
                GameObject go = new GameObject(name);
                go.transform.SetParent(parent, false);
                Component component = go.AddComponent(type);
                if (!type.Assembly.Equals(typeof(GameObject).Assembly))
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
