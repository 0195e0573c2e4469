/*
 * Deletes the current user's pending Facebook app requests. DeleteAllRequest asks Graph for the
 * apprequests field. Its callback parses the JSON into RootObject and sends one DELETE per request
 * id, adding the current access token to each path. DeleteRequest deletes a single known id. Both
 * read AccessToken.CurrentAccessToken directly, so the user must be logged in before either is
 * called.
 */
using Facebook.Unity;
using Newtonsoft.Json;
using UnityEngine;

namespace com.ixnenor.mazemilitia
{
    public class FBAppRequestDelete : MonoBehaviour
    {
        string deleteQuery = @"me?fields=apprequests";

        /// <summary>
        /// Set by the first instance to wake. Later instances leave it unchanged.
        /// </summary>
        public static FBAppRequestDelete Instance;

        void Awake()
        {
            if(Instance == null)
            {
                Instance = this;
            }
        }
        public void DeleteAllRequest()
        {
            Facebook.Unity.FB.API(deleteQuery, HttpMethod.GET, DeleteAllRequestCallBack, null);
        }
        
        public void DeleteRequest(string id)
        {
            string getString = id + "?access_token=" + Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
            Facebook.Unity.FB.API(getString, HttpMethod.DELETE, DeleteRequestCallBack, null);
        }

        void DeleteAllRequestCallBack(IGraphResult result)
        {
            if (result.Error != null)
            {
                DebugHelper.LogError(result.Error);
                return;
            }

            // Calls the private overload that takes the raw JSON string, not the public one with
            // no parameters.
            DeleteAllRequest(result.RawResult);
        }

        void DeleteRequestCallBack(IGraphResult result)
        {
            if (result.Error != null)
            {
                DebugHelper.Log(result.Error);
                return;
            }

            DebugHelper.Log("Request is delete: " + result.RawResult);
        }

        void DeleteAllRequest(string jsondata)
        {
            string token = Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
            RootObject data = JsonConvert.DeserializeObject<RootObject>(jsondata);

            // If the body is empty, has no apprequests field or has no data list, nothing is
            // deleted.
            if (data == null || data.apprequests == null || data.apprequests.data == null)
            {
                return;
            }

            for (int i = 0; i < data.apprequests.data.Count; i++)
            {
                // Each DELETE is its own asynchronous call, and its result arrives on its own in
                // DeleteRequestCallBack. A failed delete is only logged and does not stop the
                // others.
                Facebook.Unity.FB.API(data.apprequests.data[i].id + "?access_token=" + token, HttpMethod.DELETE, DeleteRequestCallBack, null);
            }
        }
    }
}
