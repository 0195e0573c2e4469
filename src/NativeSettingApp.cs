/*
 * Opens the Android settings app from one persistent component. The first instance stores itself
 * in a static field and survives scene loads. OpenNativeSettingApp asks the current Unity
 * activity's package manager for a launch intent for the settings package, starts that activity if
 * the lookup did not throw, and then disposes the Java handles.
 */
using UnityEngine;
using System;

public class NativeSettingApp : MonoBehaviour 
{

	//Single tone
	public static NativeSettingApp Instance;
    private const string androidSettingPackage = "com.android.settings";
    private const string iOSSettingPackage = "app-settings://";

    void Awake()
    {
        // Only the first instance is stored and kept across scenes; later instances are not
        // registered.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
    }
    

	private static AndroidJavaObject currentActivity
    {
		get
		{
            // Looked up again through a new AndroidJavaClass on every access.
            using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                return unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            }
		}		
	}

	public void OpenNativeSettingApp()
	{
		if (!Application.isEditor)
        {
            bool errorOccured = false;
        
            AndroidJavaObject activity = currentActivity;
            AndroidJavaObject packageManager = activity.Call<AndroidJavaObject>("getPackageManager");
            AndroidJavaObject intentObject = null;
            try
            {
                intentObject = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", androidSettingPackage);
            }
            catch (Exception e)
            {
                errorOccured = true;
            }
            // Skipped when the lookup threw, so no activity is started.
            if(!errorOccured)
            {          
                activity.Call("startActivity", intentObject); 
            }
            packageManager.Dispose();
            activity.Dispose();
            if (intentObject != null)
            {
                intentObject.Dispose();
            }
        }
	}
}
