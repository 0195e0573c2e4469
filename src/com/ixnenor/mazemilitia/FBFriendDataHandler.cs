/*
 * Keeps friend lists as XML files under Unity's persistent data path and loads profile pictures.
 * FBFriendsData and FBInvitableFriendsData each write an array of Friend to their own file and
 * read it back. Load returns null on any failure, so callers check IsFileExists or the result
 * first. FBGraphUtility is a singleton kept across scene loads. It pulls a picture URL out of
 * parsed Graph dictionaries and gets a texture either by downloading a plain URL or through a
 * Graph API path, passing it to a callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace com.ixnenor.mazemilitia
{
    public class Friend
    {
        /// <summary>
        /// The name is written as an XML attribute, while the other fields become child elements.
        /// </summary>
        [XmlAttribute("name")]
        public string FName;
        public string FId;
        public string FPicURL;
        /// <summary>
        /// Higher values are sorted first by PreOnlineStatusHandler, which then takes the top ten.
        /// </summary>
        public int FPriority;
    }

    [XmlRootAttribute("FacebookFriend")]
    public class FBFriendsData
    {
        [XmlArrayAttribute("Friends")]
        [XmlArrayItemAttribute("Friend")]
        public Friend[] Friends;
        /// <summary>
        /// The static path is built once, when the class is first used.
        /// </summary>
        static string filename = UnityEngine.Application.persistentDataPath + "/FBFriends.xml";

        /// <summary>
        /// Writes the obj argument, not this instance, so obj must be an FBFriendsData.
        /// FileMode.Create overwrites any existing file. Any exception is caught and logged, so the
        /// caller is never told that the save failed.
        /// </summary>
        public void Save(object obj)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(FBFriendsData));
                FileStream fileStream = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
                serializer.Serialize(fileStream, obj);
                fileStream.Close();
            }
            catch (Exception exception)
            {
                DebugHelper.Log("Save not Completed..." + exception.Message);
            }
        }

        public static FBFriendsData Load()
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(FBFriendsData));
                using (FileStream fileStream = new FileStream(filename, FileMode.Open))
                // A document that contains a DTD is rejected and no external resources are
                // resolved. Such a file fails to load, and the catch below makes Load return null.
                using (XmlReader reader = XmlReader.Create(fileStream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    FBFriendsData readData = serializer.Deserialize(reader) as FBFriendsData;
                    fileStream.Close();
                    return readData;
                }
            }
            catch (Exception exception)
            {
                DebugHelper.Log("File not Load..." + exception.Message);
            }
            // Returned when the file is missing, cannot be opened or holds XML that does not fit,
            // so callers must handle null.
            return null;
        }

        public static bool IsFileExists()
        {
            return File.Exists(filename);
        }
    }

    /// <summary>
    /// Same layout and behaviour as FBFriendsData, but with a different root element and its own
    /// file.
    /// </summary>
    [XmlRootAttribute("FacebookInvitableFriend")]
    public class FBInvitableFriendsData
    {
        [XmlArrayAttribute("Friends")]
        [XmlArrayItemAttribute("Friend")]
        public Friend[] Friends;
        static string filename = UnityEngine.Application.persistentDataPath + "/FBInvitableFriends.xml";

        public void Save(object obj)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(FBInvitableFriendsData));
                FileStream fileStream = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
                serializer.Serialize(fileStream, obj);
                fileStream.Close();
            }
            catch (Exception exception)
            {
                DebugHelper.Log("Save not Completed..." + exception.Message);
            }
        }

        public static FBInvitableFriendsData Load()
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(FBInvitableFriendsData));
                using (FileStream fileStream = new FileStream(filename, FileMode.Open))
                using (XmlReader reader = XmlReader.Create(fileStream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    FBInvitableFriendsData readData = serializer.Deserialize(reader) as FBInvitableFriendsData;
                    fileStream.Close();
                    return readData;
                }
            }
            catch (Exception exception)
            {
                DebugHelper.Log("File not Load..." + exception.Message);
            }
            return null;
        }

        /// <summary>
        /// Named with a lowercase "is", unlike FBFriendsData.IsFileExists.
        /// </summary>
        public static bool isFileExists()
        {
            return File.Exists(filename);
        }
    }

    public class FBGraphUtility : MonoBehaviour
    {
        /// <summary>
        /// The first instance is kept across scene loads through DontDestroyOnLoad. Later instances
        /// do not replace it.
        /// </summary>
        public static FBGraphUtility instance;
        void Awake()
        {
            if (instance == null)
            {
                instance = this;
                DontDestroyOnLoad(gameObject);
            }
        }

        /// <summary>
        /// Expects a dictionary nested as "picture" → "data" → "url". A missing "picture" returns
        /// null. A missing "data" or "url" key, or a value of another type, throws an exception.
        /// </summary>
        public string DeserializePictureURL(object userObject)
        {
            var user = userObject as Dictionary<string, object>;
            object pictureInfo;
            if (user.TryGetValue("picture", out pictureInfo))
            {
                var pictureInfoDict = (Dictionary<string, object>)pictureInfo;
                var dataInfo = (Dictionary<string, object>)pictureInfoDict["data"];
                return (string)dataInfo["url"];
            }
            return null;
        }

        public void LoadImgFromURL(string imgURL, System.Action<Texture> callback)
        {
            // Runs through the MEC Timing scheduler, which is why the enumerator yields floats.
            MovementEffects.Timing.RunCoroutine(LoadImgEnumerator(imgURL, callback));
        }

        public void LoadImgFromGraphURL(string imgURL, System.Action<Texture> callback)
        {
            // The callback gets null when the user is not logged in or the path is empty. After a
            // Graph error or a missing texture it is never called.
            if (Facebook.Unity.FB.IsLoggedIn && !string.IsNullOrEmpty(imgURL))
            {
                Facebook.Unity.FB.API(imgURL, Facebook.Unity.HttpMethod.GET, delegate (Facebook.Unity.IGraphResult result)
              {
                  if (result.Error != null)
                  {
                      DebugHelper.LogError(result.Error + ": for friend ");
                      return;
                  }
                  if (result.Texture == null)
                  {
                      DebugHelper.Log("LoadFriendImg: No Texture returned");
                      return;
                  }
                  callback(result.Texture);

              });
            }
            else
                if (callback != null)
            {
                callback(null);
            }
        }

        IEnumerator<float> LoadImgEnumerator(string imgURL, System.Action<Texture> callback)
        {
            WWW www = new WWW(imgURL);
            while (!www.isDone)
            {
                yield return 0;
                yield return 0;
            }

            // After a download error only the error is logged and the callback is not invoked.
            if (www.error != null)
                DebugHelper.LogError(www.error);
            else
                callback(www.texture);
        }
    }
}
