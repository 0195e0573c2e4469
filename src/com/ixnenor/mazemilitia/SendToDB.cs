/*
 * Sends this player's push token and request data to the game backend. SendUserDataToServer
 * uploads the FCM token through AWSManager, and OnPlayerRequest turns the queued player ids into
 * one invitation through a Lambda call. The WWW-based methods post delete and online-status forms
 * to Server.Instance.serverURL followed by the path fields set in the Inspector. Each form carries
 * the fields from AddAuthenticationData when a UID exists, and a coroutine waits for each reply.
 */
using Facebook.Unity;
using torrelio.ui.mazemilitia;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ixnenor.MazeMilitia.Gameplaycode;



namespace com.ixnenor.mazemilitia
{
    public class SendToDB : MonoBehaviour
    {
        public static SendToDB Instance;

        /// <summary>
        /// Player ids queued for the next invitation; OnPlayerRequest empties the list after each
        /// attempt.
        /// </summary>
        public List<string> GCMplayerList = new List<string>();

        public List<string> FBplayerList = new List<string>();

        /// <summary>
        /// Player ids to probe for online status; UserStatusRequest empties the list once the
        /// request is created.
        /// </summary>
        public List<string> OnlinePlayerList = new List<string>();

        [HideInInspector]
        public string fcmToken;

        public string UserDataURL;
        public string PlayRequestURL;
        public string DeleteRequestURL;

        public string UserStatusRequestURL;
        public string UserStatusResponseURL;

        /// <summary>
        /// This is true while the single retry of a delete is in flight, and DeleteWaitForRequest
        /// resets it afterwards.
        /// </summary>
        private bool deleteRetried;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        public void SendUserDataToServer()
        {
            bool _sendData = true;

            // The saved copy is written only after an upload, so an unchanged token is not sent
            // again, while a new token differs and goes out.
            if (PlayerPrefs.HasKey("fcmToken"))
            {
                if (PlayerPrefs.GetString("fcmToken") == fcmToken)
                {
                    DebugHelper.Log("FCM Token Save Denied because it is already saved in disk");
                    _sendData = false;
                }
            }
            if (_sendData)
            {
                if (!string.IsNullOrEmpty(UserProfileInfo.UID))
                {
                    if (!string.IsNullOrEmpty(fcmToken))
                    {
                        // The token is saved to disk only when AWSManager runs this callback.
                        AWSManager.Instance.PutFcmToDynamoDb(UserProfileInfo.UID, fcmToken, () => {
                            DebugHelper.Log("fcm data inserted to Server");
                            PlayerPrefs.SetString("fcmToken", fcmToken);
                        });
                    }

                }
            }
        }

        public void OnPlayerRequest()
        {
            string data = null;


            // The ids are joined with commas. data starts as null and C# concatenation treats null
            // as empty, so ["a","b","c"] gives "a,b,c" and an empty list leaves data null.
            for (int i = 0; i < GCMplayerList.Count; i++)
            {
                if (i < GCMplayerList.Count - 1)
                {
                    data += GCMplayerList[i] + ",";
                }
                else if (i == GCMplayerList.Count - 1)
                {
                    data += GCMplayerList[i];
                }

            }


            if (!string.IsNullOrEmpty(data))
            {


                if (!string.IsNullOrEmpty(NetworkManager.Instance.Roomname))
                {
                    // The third argument is the room name, a comma and the region code. This is
                    // the same room,region shape that FireBaseHandler splits under its roomregion
                    // key.
                    AWSManager.Instance.FCMRequestViaLambda(data, UserProfileInfo.UserName, NetworkManager.Instance.Roomname + "," + torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.gameSettings.regionCode.ToString()
                        , UserProfileInfo.UserName + " " + UpdateChecker.Instance.PlayRequestText, UpdateChecker.Instance.PlayChallengeText);
                }
            }

            // The queue is cleared even when nothing was sent because no room name was set.
            GCMplayerList.Clear();
            data = null;

        }


        public void DeleteRequest()
        {
            // Both a UID and a token are needed, otherwise no delete is posted.
            if (!string.IsNullOrEmpty(UserProfileInfo.UID))
            {
                if (!string.IsNullOrEmpty(fcmToken))
                {
                    WWWForm form = new WWWForm();
                    AddAuthenticationData(form);
                    form.AddField("uid", UserProfileInfo.UID);
                    form.AddField("token", fcmToken);

                    WWW www = new WWW(Server.Instance.serverURL + DeleteRequestURL, form);
                    StartCoroutine(DeleteWaitForRequest(www));
                }
            }
        }

        public void UserStatusRequest(string handshakenumber)
        {

            WWWForm form = new WWWForm();
            AddAuthenticationData(form);
            form.AddField("me_uid", UserProfileInfo.UID ?? "");
            form.AddField("me_token", fcmToken);
            // handshakenumber must not be null, because ToString is called on it.
            form.AddField("handshake", handshakenumber.ToString());

            string data = null;

            for (int i = 0; i < OnlinePlayerList.Count; i++)
            {
                if (i < OnlinePlayerList.Count - 1)
                {
                    data += OnlinePlayerList[i] + ",";
                }
                else if (i == OnlinePlayerList.Count - 1)
                {
                    data += OnlinePlayerList[i];
                }
            }
            // The ids are joined the same way as in OnPlayerRequest, and an empty list sends an
            // empty all_uid.
            form.AddField("all_uid", data ?? "");

            //Serve Request to send Lambda
            WWW www = new WWW(Server.Instance.serverURL + UserStatusRequestURL, form);

            // The list is cleared once its ids are in the form, so the next probe starts with a
            // fresh set.
            OnlinePlayerList.Clear();

            StartCoroutine(UserWaitforStatusRequest(www));
        }

        public void UserStatusResponse(string token, string handshake, string isopen)
        {
            WWWForm form = new WWWForm();

            AddAuthenticationData(form);

            // Each field is added only when it is non-empty, while isopen is always sent.
            if (!string.IsNullOrEmpty(UserProfileInfo.UID))
            {
                form.AddField("me_uid", UserProfileInfo.UID);
            }

            if (!string.IsNullOrEmpty(token))
            {
                form.AddField("token", token);
            }
            if (!string.IsNullOrEmpty(handshake))
            {
                form.AddField("handshake", handshake);
            }


            // The room name, player count and maze name are added only while connected and inside
            // a Photon room.
            if (PhotonNetwork.connected)
            {
                if (PhotonNetwork.inRoom)
                {
                    form.AddField("room", PhotonNetwork.room.Name);
                    form.AddField("players", PhotonNetwork.playerList.Length);
                    form.AddField("mapid", GameManager.Instance.Mazename);
                    DebugHelper.Log("PhotonNetwork Ack Send Url : " + Server.Instance.serverURL + UserStatusResponseURL + "players Count : " + PhotonNetwork.playerList.Length);
                }
            }
            else
            {
                DebugHelper.Log("Normal Ack Send...");
            }

            form.AddField("isopen", isopen);

            WWW www = new WWW(Server.Instance.serverURL + UserStatusResponseURL, form); // Server Response To Lambda

            StartCoroutine(UserWaitForStatusResponse(www));
        }

        /// <summary>
        /// Waits for the reply without reading it.
        /// </summary>
        IEnumerator UserWaitForStatusResponse(WWW www)
        {
            yield return www;
        }

        IEnumerator UserWaitforStatusRequest(WWW www)
        {
            yield return www;
        }


        IEnumerator WaitForRequest(WWW www)
        {
            yield return www;

            if (www.error == null)
            {
                DebugHelper.Log("WWW player request!:---> " + www.text);

                // A reply that contains fail or null is split on commas. Every trimmed entry other
                // than fail, null or success is queued for a Facebook request, so "fail, 12, 34"
                // queues "12" and "34". FBRequest.RequestFriend then runs.
                if (www.text.Contains("fail") || www.text.Contains("null"))
                {
                    DebugHelper.Log("Fail || Null Called from player request...");
                    string[] idList = www.text.Split(',');
                    for (int i = 0; i < idList.Length; i++)
                    {
                        idList[i] = idList[i].Trim(); ;

                        if (idList[i] != "fail" && idList[i] != "null" && idList[i] != "success")
                        {
                            DebugHelper.Log("Player Id to send Facebook Request : " + idList[i]);
                            FBplayerList.Add(idList[i]);
                        }
                    }

                    FBRequest.RequestFriend();
                }

            }
        }

        IEnumerator PutWaitForRequest(WWW www)
        {
            yield return www;

            DebugHelper.Log("Send Data Request Response:" + www.text);

            if (string.IsNullOrEmpty(www.error))
            {
                if (www.text == "fail")
                {
                }

                // This saves under the key "token", which is different from the "fcmToken" key
                // that SendUserDataToServer compares.
                if (www.text == "success")
                {
                    PlayerPrefs.SetString("token", fcmToken);
                }
            }
        }

        IEnumerator DeleteWaitForRequest(WWW www)
        {
            yield return www;

            if (www.error == null)
            {
                // A delete gets one retry. On an error or a "fail" reply the first time, the flag
                // is set and DeleteRequest runs again, and yield break skips the reset so the
                // retry's outcome is final. For example, fail then fail gives one retry, after
                // which the flag is reset to false.
                if (www.text == "fail" && !deleteRetried)
                {
                    deleteRetried = true;
                    DeleteRequest();
                    yield break;
                }
            }
            else if (!deleteRetried)
            {
                deleteRetried = true;
                DeleteRequest();
                yield break;
            }
            deleteRetried = false;
        }

        void AddAuthenticationData(WWWForm form)
        {
            // Without a UID the form gets no authentication fields. Otherwise ah holds
            // Cryptography.GenerateMD5 of the UID, uu holds the UID and rnd holds
            // Cryptography.number.
            if (!string.IsNullOrEmpty(UserProfileInfo.UID))
            {
                form.AddField("ah", Cryptography.GenerateMD5(UserProfileInfo.UID));
                form.AddField("uu", UserProfileInfo.UID);
                form.AddField("rnd", Cryptography.number);
            }
        }
    }

}
