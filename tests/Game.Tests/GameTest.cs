using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the engine stand-in afresh, on a data folder of its own, with the host's scenes.
public abstract class GameTest
{
    // a run's data folders lie in one place; those of runs that have ended are removed
    static readonly string Root = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

    static GameTest()
    {
        foreach (string old in Directory.GetDirectories(Path.GetTempPath(), "game-tests-*"))
        {
            try
            {
                System.Diagnostics.Process.GetProcessById(int.Parse(old.Substring(old.LastIndexOf('-') + 1)));
            }
            catch (ArgumentException)
            {
                Directory.Delete(old, true);
            }
        }
    }

    protected GameTest()
    {
        Restart(Directory.CreateDirectory(Path.Combine(Root, Guid.NewGuid().ToString("N"))).FullName);
    }

    // The game starts afresh, on the data folder given or, as after the player restarts it, on the one it had.
    protected static void Restart(string dataPath = null)
    {
        EngineLoop.Reset();
        PhotonNetwork.ResetStandIn();
        Application.persistentDataPath = dataPath ?? Application.persistentDataPath;
        Scenes.Register();
        // each test plays a fresh start of the game: the game's and the services' once-per-process state
        // starts unset
        typeof(com.ixnenor.mazemilitia.FireBaseHandler).GetField("_isStartedOnce", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        typeof(Ixnenor.MazeMilitia.Gameplaycode.AudioManager).GetField("_intializedOnce", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        typeof(Firebase.Messaging.FirebaseMessaging).GetField("_messageReceived", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        typeof(Firebase.Messaging.FirebaseMessaging).GetField("_tokenReceived", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        typeof(Firebase.Messaging.FirebaseMessaging).GetField("_tokenRaised", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        typeof(Facebook.Unity.FB).GetField("_initialized", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        com.ixnenor.mazemilitia.UserProfileInfo.ResetData();
        CnControls.CnInputManager.Clear();
    }

    // Boots as the player does, up to the main menu.
    protected static void BootToMainMenu()
    {
        Scenes.Boot();
        EngineLoop.RunSeconds(8f);
    }

    protected static T Live<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }
}
