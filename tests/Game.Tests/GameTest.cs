using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the engine stand-in afresh, on a data folder of its own, with the host's scenes.
public abstract class GameTest
{
    protected GameTest()
    {
        EngineLoop.Reset();
        PhotonNetwork.ResetStandIn();
        Application.persistentDataPath = Directory.CreateTempSubdirectory("game-test").FullName;
        Scenes.Register();
    }

    // Boots as the player does, up to the main menu.
    protected static void BootToMainMenu()
    {
        Scenes.Boot();
        EngineLoop.RunSeconds(5f);
    }

    protected static T Live<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }
}
