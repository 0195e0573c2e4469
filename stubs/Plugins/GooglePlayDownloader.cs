// Stand-in for the Google Play OBB Downloader: this is not an Android device, so there are no expansion files and nothing is downloaded.
using UnityEngine;

public static class GooglePlayDownloader
{
    public static bool RunningOnAndroid()
    {
        return false;
    }

    public static string GetExpansionFilePath()
    {
        return null;
    }

    public static string GetMainOBBPath(string expansionFilePath)
    {
        return null;
    }

    public static string GetPatchOBBPath(string expansionFilePath)
    {
        return null;
    }

    public static void FetchOBB()
    {
        Debug.Log("[GooglePlayDownloader] not on Android: no OBB download");
    }
}
