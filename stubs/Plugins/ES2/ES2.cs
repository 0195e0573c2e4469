// Stand-in for Easy Save 2: each key is a file in Application.persistentDataPath holding JSON (Newtonsoft.Json), AES-encrypted when ES2Settings asks.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

public class ES2Settings
{
    public bool encrypt;
    public string encryptionPassword = "65w84e4p994z3Oq";
}

public static class ES2
{
    public static bool initialised;

    private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
    {
        ContractResolver = new UnityFieldsResolver(),
        TypeNameHandling = TypeNameHandling.None,
        ObjectCreationHandling = ObjectCreationHandling.Replace
    };

    // Runs the project's generated ES2Init.Init() (which registers the ES2Types), as the plug-in does on first use.
    public static void Init()
    {
        if (initialised) return;
        Type init = AppDomain.CurrentDomain.GetAssemblies()
            .Select(a => a.GetType("ES2Init", false)).FirstOrDefault(t => t != null);
        MethodInfo method = init == null ? null : init.GetMethod("Init", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
        if (method != null) method.Invoke(null, null);
        initialised = true;
    }

    public static string PathOf(string key)
    {
        // The key is used as a file path exactly as given: Easy Save 2's ?tag= syntax for keeping
        // several values in one file is not parsed here, so a tagged key names a file of its own.
        return Path.Combine(Application.persistentDataPath, key);
    }

    public static bool Exists(string key)
    {
        return File.Exists(PathOf(key));
    }

    public static void Delete(string key)
    {
        if (File.Exists(PathOf(key))) File.Delete(PathOf(key));
    }

    public static void Save<T>(T data, string key)
    {
        Save(data, key, new ES2Settings());
    }

    public static void Save<T>(T data, string key, ES2Settings settings)
    {
        // Any type is written through Json.NET here, and the ES2Types registered in ES2TypeManager
        // are never consulted, whereas Easy Save 2 only saves types it has an ES2Type for.
        byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data, typeof(T), JsonSettings));
        if (settings != null && settings.encrypt) bytes = Encrypt(bytes, settings.encryptionPassword);
        string path = PathOf(key);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, bytes);
    }

    public static T Load<T>(string key)
    {
        return Load<T>(key, new ES2Settings());
    }

    // Throws when the key is missing or the file can't be read with these settings.
    public static T Load<T>(string key, ES2Settings settings)
    {
        string path = PathOf(key);
        if (!File.Exists(path)) throw new FileNotFoundException("ES2: no data saved for key " + key, path);
        byte[] bytes = File.ReadAllBytes(path);
        if (settings != null && settings.encrypt) bytes = Decrypt(bytes, settings.encryptionPassword);
        return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(bytes), JsonSettings);
    }

    // Layout: 16-byte salt, 16-byte IV, AES-256-CBC cipher text; the key is PBKDF2 of the password.
    private static byte[] Encrypt(byte[] plain, string password)
    {
        byte[] salt = RandomNumberGenerator.GetBytes(16);
        using (Aes aes = Aes.Create())
        {
            aes.Key = DeriveKey(password, salt);
            aes.GenerateIV();
            byte[] cipher = aes.EncryptCbc(plain, aes.IV);
            return salt.Concat(aes.IV).Concat(cipher).ToArray();
        }
    }

    private static byte[] Decrypt(byte[] data, string password)
    {
        if (data.Length < 32) throw new CryptographicException("ES2: data is not encrypted");
        using (Aes aes = Aes.Create())
        {
            aes.Key = DeriveKey(password, data.Take(16).ToArray());
            return aes.DecryptCbc(data.Skip(32).ToArray(), data.Skip(16).Take(16).ToArray());
        }
    }

    private static byte[] DeriveKey(string password, byte[] salt)
    {
        return Rfc2898DeriveBytes.Pbkdf2(password ?? "", salt, 10000, HashAlgorithmName.SHA256, 32);
    }

    // Writes what Unity's serializer would: public and [SerializeField] fields, no properties, delegates or engine objects.
    private class UnityFieldsResolver : DefaultContractResolver
    {
        protected override System.Collections.Generic.List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            var members = new System.Collections.Generic.List<MemberInfo>();
            for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType) || typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType)) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) members.Add(f);
                }
            }
            return members;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            property.Readable = true;
            property.Writable = true;
            return property;
        }
    }
}

public abstract class ES2Type
{
}

public static class ES2TypeManager
{
    public static System.Collections.Generic.Dictionary<Type, ES2Type> types = new System.Collections.Generic.Dictionary<Type, ES2Type>();
}

// The plug-in's auto-save component; ES2Init registers a type for it.
public class ES2AutoSaveManager : MonoBehaviour
{
}
