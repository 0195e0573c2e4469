/*
 * Sends Facebook app requests to the friends gathered in SendToDB.Instance.FBplayerList.
 * RequestFriend attaches the current room name and game type as the request data.
 * RequestFriendForInvite sends without data and stores a callback that receives the number of
 * friends invited. Both clear the shared list after sending, so it has to be filled again before
 * the next request.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace com.ixnenor.mazemilitia
{
    public class FBRequest
    {
        /// <summary>
        /// Set by RequestFriendForInvite, cleared by RequestFriend and read in AppRequestCallback.
        /// It keeps its value after the callback runs.
        /// </summary>
        private static Action<int> _apprequestCallback;

        public static void RequestFriend()
        {
            _apprequestCallback = null;

            string title, msg, data = string.Empty;
            // The request is built from a copy, so clearing the shared list afterwards does not
            // change the recipients passed to AppRequest.
            List<string> friendList = new List<string>(SendToDB.Instance.FBplayerList);

            title = "Maze Militia Challenge";
            msg = "Challenge you to play with me!!!";
            // The room name and game type joined by a comma, which a receiver can read back from
            // the request's data field.
            data = NetworkManager.Instance.Roomname + "," + GameManager.Instance.gametype.ToString();

            Facebook.Unity.FB.AppRequest(msg, friendList, null, null, null, data, title, AppRequestCallback);
            friendList.Clear();
            SendToDB.Instance.FBplayerList.Clear();
        }

        public static void RequestFriendForInvite(Action<int> callback = null)
        {
            _apprequestCallback = callback;

            string title, msg, data = string.Empty;
            List<string> friendList = new List<string>(SendToDB.Instance.FBplayerList);

            title = "Maze Militia Challenge";
            msg = "Challenge you to play with me!!!";
            // The data stays the empty string set above, so these invitations carry no room
            // information.
            Facebook.Unity.FB.AppRequest(msg, friendList, null, null, null, data, title, AppRequestCallback);
            SendToDB.Instance.FBplayerList.Clear();
        }

        private static void AppRequestCallback(Facebook.Unity.IAppRequestResult result)
        {
            if (result.Error != null)
            {
                DebugHelper.LogError(result.Error);
                return;
            }

            DebugHelper.Log("App request  Callback : " + result.RawResult);

            object obj;
            // A cancelled dialog is only logged. The stored callback still runs below and receives
            // zero when "to" is absent.
            if (result.ResultDictionary.TryGetValue("cancelled", out obj))
            {
                DebugHelper.Log("Request cancelled");
            }
            else
                if (result.ResultDictionary.TryGetValue("request", out obj))
            {
                DebugHelper.Log("Requestid : " + obj);
            }

            if (_apprequestCallback != null)
            {
                int inviteCount = 0;

                // "to" holds the recipient ids separated by commas, and the count is the number of
                // pieces. For example, "11,22,33" gives 3, and a missing or empty value gives 0.
                if (result.ResultDictionary.ContainsKey("to"))
                {
                    string ids = result.ResultDictionary["to"].ToString();
                    if (!string.IsNullOrEmpty(ids))
                    {
                        string[] idList = ids.Split(',');
                        inviteCount = idList.Length;
                    }
                }
                _apprequestCallback(inviteCount);
            }
        }
    }
}
