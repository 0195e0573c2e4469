/*
 * Button handler that runs only on Android. It requests the OBB expansion download when an
 * expansion directory exists but the main or patch OBB path comes back null.
 */
using System.Security.Cryptography;
using UnityEngine;

// A temporary example that shows how to fetch the OBB files.
public class DownloadObbExample : MonoBehaviour
{

    public void OnFetchObbClicked()
    {
        if (!GooglePlayDownloader.RunningOnAndroid())
        {
            return;
        }
        string expPath = GooglePlayDownloader.GetExpansionFilePath();
        if (expPath == null)
        {
            return;
        }
        else
        {
            string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
            string patchPath = GooglePlayDownloader.GetPatchOBBPath(expPath);
            if (mainPath == null || patchPath == null)
            {
                GooglePlayDownloader.FetchOBB();
            }
        }
    }

}
