/*
 * Gives each MonoBehaviour type T one shared instance, found in the scene or created on first
 * access.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
   
    private static object _lock = new object ();

    private static T _instance;

    /// <summary>
    /// The flag is static per closed type T: once the application quits, Instance returns null.
    /// </summary>
    private static bool applicationIsQuitting = false;

    public static T Instance
    {
        get
        {
            if (applicationIsQuitting) 
            {
				return null;
			}
			
			lock(_lock)
            {
                if (_instance == null)
                {
                    _instance = (T) FindObjectOfType(typeof(T));

                    // With more than one object of T in the scene, the first one found is kept and
                    // returned as is.
                    if (FindObjectsOfType(typeof(T)).Length > 1) 
					{
						return _instance;
					}

                    if (_instance == null)
                    {
                        // No object of T exists, so one is made with T attached and kept across
                        // scene loads.
                        var singleton = new GameObject();
                        _instance = singleton.AddComponent<T>();
                        singleton.name = "(singleton) "+ typeof(T).ToString();

                        DontDestroyOnLoad(singleton);
                    }

                    }

                return _instance;
            }
        }
    }

    public void OnApplicationQuit()
    {
        applicationIsQuitting = true;
    }
}
