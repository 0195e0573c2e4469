/*
 * Loads friends' profile pictures as textures for a player signed in with Facebook. Each public
 * static method first checks FB.IsLoggedIn. If the player is signed in, it passes a Graph query or
 * URL and the caller's callback to FBGraphUtility.instance, which does the loading. If not, it
 * calls the callback with null at once, so callers must handle a null texture. The nested helper
 * takes a different route: it asks the Graph API for the picture URL itself, then loads the image
 * from that URL.
 */
using UnityEngine;
using System;
using com.ixnenor.mazemilitia;

public class FBProfilePicture
{
    //--------------------THIS CLASS IS USED TO GET FBPROFILE TEXTURE----------->

    public FBProfilePicture()
    {

    }

    /// <summary>
    /// Graph query suffix added to a user id that asks only for the picture's url field; for
    /// example, id 123 gives "123?fields=picture.fields(url)".
    /// </summary>
    static string fbURL = "?fields=picture.fields(url)";

    private static Action<Texture> OnTexture;

    //GET FB TEXTURE BY FRIEND ID
    public static void GetProfilePicture(string uid, Action<Texture> callBack = null)
    {
        if(Facebook.Unity.FB.IsLoggedIn)
        {            
             DebugHelper.Log(MyFB.Instance.GetPictureQuery(uid));
             FBGraphUtility.instance.LoadImgFromGraphURL(MyFB.Instance.GetPictureQuery(uid), callBack);
       }
       else
       {
            if(callBack!=null)
                //Invoke with null parameter for texture
                callBack(null);
       }
    }

    //GET FB TEXTURE BY FRIEND ID AND AVAILABE PIXELS
    public static void GetProfilePictureBySize(string uid, Action<Texture> callBack = null, int? width = null, int? height = null)
    {
        if(Facebook.Unity.FB.IsLoggedIn)
        {         
             DebugHelper.Log(MyFB.Instance.GetPictureQuery(uid, width, height));
            // Width and height are passed through unchanged, nulls included, to build the sized
            // picture query.
            FBGraphUtility.instance.LoadImgFromGraphURL(MyFB.Instance.GetPictureQuery(uid, width, height), callBack);
     
       }
       else
       {
            if(callBack!=null)
                callBack(null);
       }
    }

    //GET FB TEXTURE BY GRAPH URL
    public static void GetProfilePictureByGraphUrl(string url, Action<Texture> callback)
    {
     
        // An empty or null url is handled like being signed out: the callback gets null.
        if (Facebook.Unity.FB.IsLoggedIn && !string.IsNullOrEmpty(url))
        {
            FBGraphUtility.instance.LoadImgFromGraphURL(url, callback);
        }
        else if (callback != null)
            callback(null);
    }

    //GET FB TEXTURE BY WEB URL
     public static void GetProfilePictureByWebUrl(string url, Action<Texture> callback)
    {
     
        if (Facebook.Unity.FB.IsLoggedIn && !string.IsNullOrEmpty(url))
        {
           // Loads from a plain web URL instead of a Graph URL, yet still needs a Facebook login.
           FBGraphUtility.instance.LoadImgFromURL(url, callback);
        }
        else if (callback != null)
            callback(null);
    }

   
    class FbProfilePictureHelper
    {
        Action<Texture> _onTexture;

        public FbProfilePictureHelper()
        {

        }

        public void GetProfilePictureHelper(string uid, Action<Texture> callBack = null)
        {
            // A null callBack keeps the callback already stored, so a reused helper reports to the
            // earlier requester.
            if(callBack!=null)
            {
                _onTexture = callBack;
            }
            DebugHelper.Log("get profile picture call...");
            string fbUrl = uid + FBProfilePicture.fbURL;
            Facebook.Unity.FB.API(fbUrl, Facebook.Unity.HttpMethod.GET, GetPlayerProfileCallback);

        }

        void GetPlayerProfileCallback(Facebook.Unity.IGraphResult result)
        {
            // On error only the log is written and the stored callback is never invoked, so anyone
            // waiting on it gets no answer.
            if (result.Error != null)
            {
                DebugHelper.LogError(result.Error);
                return;
            }

            // Get picture url from dictionary
            string pictureURL = FBGraphUtility.instance.DeserializePictureURL(result.ResultDictionary);

            // Loads the image from the resolved URL and hands the texture to the stored callback.
            FBGraphUtility.instance.LoadImgFromURL(pictureURL, _onTexture);

      }

   }



}
