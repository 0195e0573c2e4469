/*
 * Registers this object as the single GUIManager.Instnace, kept across scene loads; any later copy
 * destroys its own GameObject.
 */
using Facebook.Unity;
using UnityEngine;
using Ixnenor.MazeMilitia.Gameplaycode;

public class GUIManager : MonoBehaviour
{
    public static GUIManager Instnace;
    void Awake()
    {
        Utility.InitializeSingleton(ref Instnace, this, true);
    }
}
