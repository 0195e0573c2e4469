/*
 * Keeps the first Server as a static Instance that persists across scene loads.
 */
using UnityEngine;

public class Server : MonoBehaviour {

	public static Server Instance;

	public string serverURL;
	public string cryptoKey;

	void Awake()
	{
		if (Instance == null) 
		{
			Instance = this;
			DontDestroyOnLoad(this.gameObject);
		}
	}
}
