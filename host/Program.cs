// The start: a console host that plays the Unity player's part. It sets the data folder, starts the
// game server stand-in, builds the scenes the game loads (engine scenes are built in code), runs the
// frame loop and reads typed commands on standard input in place of a player's touches.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string dataPath = args.Length > 0 ? args[0] : Path.Combine(Directory.GetCurrentDirectory(), "gamedata");
        Directory.CreateDirectory(dataPath);
        Application.persistentDataPath = dataPath;
        Scenes.Register();
        Scenes.Boot();
        EngineLoop.RunSeconds(1f);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            if (words[0] == "quit")
            {
                break;
            }
            try
            {
                Run(words[0], words.Length > 1 ? words[1] : "");
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
        }
        Scenes.Stop();
        return 0;
    }

    public static void Run(string command, string argument)
    {
        switch (command)
        {
            case "wait":
                EngineLoop.RunSeconds(float.Parse(argument, System.Globalization.CultureInfo.InvariantCulture));
                break;
            case "press":
                Press(argument);
                EngineLoop.Step();
                break;
            case "tap":
                Tap(argument);
                EngineLoop.Step();
                break;
            case "type":
                TypeInto(argument);
                EngineLoop.Step();
                break;
            case "show":
                Console.WriteLine(argument + " = " + Format(Show(argument)));
                break;
            case "device":
                Devices.Run(argument);
                break;
            default:
                Console.WriteLine("commands: wait SECONDS | press TYPE.METHOD [ARG] | tap NAME [OPTION] | type NAME TEXT | show TYPE.MEMBER[.MEMBER...] | quit");
                break;
        }
    }

    static void Press(string argument)
    {
        string[] parts = argument.Split(' ', 2);
        int dot = parts[0].LastIndexOf('.');
        string methodName = parts[0].Substring(dot + 1);
        foreach (Type type in TypesNamed(parts[0].Substring(0, dot)))
        {
            UnityEngine.Object target = Live(type);
            // a handler takes the one argument typed, if any; its other parameters are optional
            int given = parts.Length > 1 ? 1 : 0;
            MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length >= given && m.GetParameters().Skip(given).All(p => p.IsOptional));
            if (target == null || method == null)
            {
                continue;
            }
            object[] values = method.GetParameters()
                .Select((p, i) => i < given ? Convert(parts[1], p.ParameterType) : Type.Missing).ToArray();
            method.Invoke(target, values);
            return;
        }
        throw new ArgumentException("no live handler " + parts[0]);
    }

    // A finger on a button runs its onClick as the scene wires it, if it is interactable; where several rows hold a
    // button of that name, OPTION picks the row that shows a text beginning so. On a dropdown it picks the option
    // whose text begins so.
    static void Tap(string argument)
    {
        string[] parts = argument.Split(' ', 2);
        UnityEngine.UI.Selectable control = Named<UnityEngine.UI.Selectable>(parts[0], c => parts.Length < 2 || c is UnityEngine.UI.Dropdown
            || (c.transform.parent ?? c.transform).GetComponentsInChildren<UnityEngine.UI.Text>().Any(t => t.text.StartsWith(parts[1], StringComparison.Ordinal)));
        if (control is UnityEngine.UI.Dropdown dropdown)
        {
            dropdown.value = dropdown.options.FindIndex(o => o.text.StartsWith(parts[1], StringComparison.Ordinal));
            return;
        }
        if (!control.interactable)
        {
            throw new InvalidOperationException(parts[0] + " is not interactable");
        }
        ((UnityEngine.UI.Button)control).onClick.Invoke();
    }

    // Typing into an input field: its text changes as the keyboard sets it.
    static void TypeInto(string argument)
    {
        string[] parts = argument.Split(' ', 2);
        Named<UnityEngine.UI.InputField>(parts[0]).text = parts.Length > 1 ? parts[1] : "";
    }

    // A control by its object's name: an active one first.
    static T Named<T>(string name, Func<T, bool> chosen = null) where T : Component
    {
        return UnityEngine.Object.FindObjectsOfType<T>().Concat(Resources.FindObjectsOfTypeAll(typeof(T)).Cast<T>())
            .FirstOrDefault(c => c.name == name && (chosen == null || chosen(c)))
            ?? throw new ArgumentException("no " + typeof(T).Name + " " + name);
    }

    // The live component of a type: an active one first, as a button wired in a scene reaches an inactive one too.
    static UnityEngine.Object Live(Type type)
    {
        return UnityEngine.Object.FindObjectOfType(type) ?? Resources.FindObjectsOfTypeAll(type).FirstOrDefault();
    }

    static object Convert(string text, Type type)
    {
        if (type.IsEnum)
        {
            return Enum.Parse(type, text);
        }
        return System.Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
    }

    public static object Show(string path)
    {
        string[] names = path.Split('.');
        for (int split = names.Length - 1; split > 0; split--)
        {
            foreach (Type type in TypesNamed(string.Join(".", names.Take(split))))
            {
                object value;
                if (TryMember(type, null, names[split], out value))
                {
                    return Walk(value, names.Skip(split + 1));
                }
                UnityEngine.Object live = Live(type);
                if (live != null && TryMember(type, live, names[split], out value))
                {
                    return Walk(value, names.Skip(split + 1));
                }
            }
        }
        throw new ArgumentException("nothing shows " + path);
    }

    static object Walk(object value, System.Collections.Generic.IEnumerable<string> names)
    {
        foreach (string name in names)
        {
            // a dictionary's entry by its key
            if (value is IDictionary dictionary && dictionary.Contains(name))
            {
                value = dictionary[name];
                continue;
            }
            // a list's entry by its index
            if (value is IList list && int.TryParse(name, out int index))
            {
                value = list[index];
                continue;
            }
            if (value == null || !TryMember(value.GetType(), value, name, out value))
            {
                throw new ArgumentException("no member " + name);
            }
        }
        return value;
    }

    static bool TryMember(Type type, object target, string name, out object value)
    {
        BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy
            | (target == null ? BindingFlags.Static : BindingFlags.Instance);
        for (Type t = type; t != null; t = t.BaseType)
        {
            FieldInfo field = t.GetField(name, flags);
            if (field != null)
            {
                value = field.GetValue(target);
                return true;
            }
            PropertyInfo property = t.GetProperty(name, flags);
            if (property != null && property.GetIndexParameters().Length == 0)
            {
                value = property.GetValue(target);
                return true;
            }
        }
        value = null;
        return false;
    }

    static string Format(object value)
    {
        if (value is string || !(value is IEnumerable))
        {
            return value == null ? "null" : value.ToString();
        }
        return "[" + string.Join(", ", ((IEnumerable)value).Cast<object>().Select(Format)) + "]";
    }

    public static System.Collections.Generic.IEnumerable<Type> TypesNamed(string name)
    {
        return new[] { typeof(EngineLoop).Assembly, Assembly.Load("Game"), typeof(Program).Assembly }.SelectMany(a => a.GetTypes())
            .Where(t => t.FullName == name || t.Name == name);
    }
}
