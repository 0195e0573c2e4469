/*
 * Keeps one instance per MonoBehaviour type: the first caller is stored in the given field and can
 * be made to survive scene loads, and any later caller destroys its whole GameObject.
 */
using UnityEngine;

namespace ixmeren.ui.MazeMilitia
{
    public class Utility
    {

        public static void InitializeSingleton<T>(ref T singletonInstance, T scriptInstance,
                                        bool dontDestroyOnLoad = false) where T : MonoBehaviour
        {
            if (!singletonInstance)
            {
                singletonInstance = scriptInstance;
                if (dontDestroyOnLoad)
                    Object.DontDestroyOnLoad(scriptInstance.gameObject);
            }
            else
            {
                GameObject.Destroy(scriptInstance.gameObject);
            }
        }

    }
}
