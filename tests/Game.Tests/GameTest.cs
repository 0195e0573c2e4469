using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the engine stand-in afresh, on a data folder of its own, with the host's scenes.
public abstract class GameTest
{
    // each run's data folders lie in one place, cleared when the next run starts
    static readonly string Root = Path.Combine(Path.GetTempPath(), "game-tests");

    static GameTest()
    {
        if (Directory.Exists(Root))
        {
            Directory.Delete(Root, true);
        }
    }

    protected GameTest()
    {
        EngineLoop.Reset();
        PhotonNetwork.ResetStandIn();
        Application.persistentDataPath = Directory.CreateDirectory(Path.Combine(Root, Guid.NewGuid().ToString("N"))).FullName;
        Scenes.Register();
        // each test plays a fresh start of the game: the game's once-per-process flags start unset
        typeof(com.ixnenor.mazemilitia.FireBaseHandler).GetField("_isStartedOnce", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        typeof(Ixnenor.MazeMilitia.Gameplaycode.AudioManager).GetField("_intializedOnce", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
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
