/*
 * Sends player requests (rank, profile data, kill and death counts, round wins, display name,
 * saved game state) to the game server as POST forms and passes the replies back. Each request
 * checks its inputs, adds the shared authentication fields, posts to Server.Instance.serverURL
 * plus an endpoint suffix set on the component, and waits in a coroutine. Some replies go to a
 * caller-supplied callback, while user data replies are routed to whichever clan panels are active
 * at that moment. GetUserState alone caps its own wait and reports null to its callback on a
 * timeout or an error.
 */
namespace com.clans.server
{
    using com.ixnenor.mazemilitia;
    using torrelio.ui.mazemilitia;
    using System.Collections;
    using UnityEngine;
    using UIManager = com.clans.UI.UIManager;

    public class UserManager : MonoBehaviour
    {
        public static UserManager Instance;

        /// <summary>
        /// Endpoint suffixes; an unset one is concatenated as empty and the request goes to the
        /// base URL.
        /// </summary>
        public string userrankRequest;
        public string getuserdataRequest;
        public string setuserdataRequest;
        public string updateuserkillsRequest;
        public string updateuserdeathRequest;
        public string topuserrequest;
        public string upateuserroundwin;
        public string updatedisplayname;
        public string setuserstate;
        public string getuserstate;


        /// <summary>
        /// The first instance to wake keeps Instance; later copies do not replace it.
        /// </summary>
        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        /// <summary>
        /// Negative scores send nothing and the callback is not invoked. On a reply without a
        /// network error the raw body is passed to action, if action is not null.
        /// </summary>
        public void GetUserRank(int score , System.Action<string> action)
        {
            if(score >= 0)
            {
                WWWForm form = new WWWForm();
                AddAuthenticationData(form);
                form.AddField("score", score);
                WWW www = new WWW(Server.Instance.serverURL + userrankRequest, form);
                StartCoroutine(Coroutine_UserRank(www,action));
            }
        }

        /// <summary>
        /// Besides the uid, posts the token from FireBaseHandler.Instance and the member panel's
        /// Handshakenumber, so both of those objects must exist when this is called.
        /// </summary>
        public void GetUserData(string uid)
        {
            if(!string.IsNullOrEmpty(uid))
            {
                WWWForm form = new WWWForm();
                AddAuthenticationData(form);
                form.AddField("uid", uid);
                form.AddField("me_token", FireBaseHandler.Instance.Token);
                form.AddField("handshake", UIManager.Instance.clanPanel.myClanPanel.myClanMemberPanel.Handshakenumber.ToString());
                WWW www = new WWW(Server.Instance.serverURL + getuserdataRequest, form);
                StartCoroutine(Coroutine_GetUserData(www));
            }
        }

        /// <summary>
        /// On an exact "success" reply a PlayerPrefs flag "isSetUserData" is stored once; later
        /// successes leave it as it is.
        /// </summary>
        public void SetUserData(string uid, string uname)
        {
            if(!string.IsNullOrEmpty(uid) && !string.IsNullOrEmpty(uname))
            {
                WWWForm form = new WWWForm();
                AddAuthenticationData(form);
                form.AddField("uid", uid);
                form.AddField("uname", uname);
                WWW www = new WWW(Server.Instance.serverURL + setuserdataRequest, form);
                StartCoroutine(Coroutine_SetUserData(www));
            }
        }

        public void UpdateUserKills(string uid)
        {
            if(!string.IsNullOrEmpty(uid))
            {
                WWWForm form = new WWWForm();
                AddAuthenticationData(form);
                form.AddField("uid", uid);
                WWW www = new WWW(Server.Instance.serverURL + updateuserkillsRequest, form);
                StartCoroutine(Coroutine_UpdateUserKills(www));
            }
        }

        public void UpdateUserDeath(string uid)
        {
            if(!string.IsNullOrEmpty(uid))
            {
                WWWForm form = new WWWForm();
                AddAuthenticationData(form);
                form.AddField("uid", uid);
                WWW www = new WWW(Server.Instance.serverURL + updateuserdeathRequest, form);
                StartCoroutine(Coroutine_UpdateUserDeath(www));
            }
        }

        public void UpdateUserRoundWin(string uid)
        {
            if (!string.IsNullOrEmpty(uid))
            {
                WWWForm form = new WWWForm();
                AddAuthenticationData(form);
                form.AddField("uid", uid);
                WWW www = new WWW(Server.Instance.serverURL + upateuserroundwin, form);
                StartCoroutine(Coroutine_UpdateUserRoundWin(www));
            }
        }

        /// <summary>
        /// Has no input check; with a null callback the reply is awaited and dropped.
        /// </summary>
        public void GetTopUsers(System.Action<string> action = null)
        {
            WWWForm form = new WWWForm();
            AddAuthenticationData(form);
            WWW www = new WWW(Server.Instance.serverURL + topuserrequest, form);
            StartCoroutine(Coroutine_GetTopUser(www,action));
        }

        public void UpdateDisplayName(string uid, string updatename)
        {
            if(!string.IsNullOrEmpty(uid) && !string.IsNullOrEmpty(updatename))
            {
                WWWForm form = new WWWForm();
                AddAuthenticationData(form);
                form.AddField("uid", uid);
                form.AddField("displayname", updatename);
                WWW www = new WWW(Server.Instance.serverURL + updatedisplayname, form);
                StartCoroutine(Coroutine_UpdateDisplayName(www));
            }
        }

        /// <summary>
        /// Also posts the fixed token "success" and the current kill count from DataManager, read
        /// when the request is built.
        /// </summary>
        public void SetUserState(string uid, string jsondata)
        {
            if(!string.IsNullOrEmpty(uid) && !string.IsNullOrEmpty(jsondata))
            {
                WWWForm form = new WWWForm();
                AddAuthenticationData(form);
                form.AddField("uid", uid);
                form.AddField("gamestate",jsondata);
                form.AddField("token", "success");
                form.AddField("kills", DataManager.Instance.Gamedata.Kills);
                WWW www = new WWW(Server.Instance.serverURL + setuserstate, form);
                StartCoroutine(Coroutine_SetUserState(www,jsondata));
            }
        }

        /// <summary>
        /// Logs before the uid check, so an empty uid is logged but no request is sent and the
        /// callback is not called.
        /// </summary>
        public void GetUserState(string uid,System.Action<string> gamedata = null)
        {
            DebugHelper.Log("Send Get user state request:" + uid);
            if(!string.IsNullOrEmpty(uid))
            {
                WWWForm form = new WWWForm();
                AddAuthenticationData(form);
                form.AddField("uid", uid);
                WWW www = new WWW(Server.Instance.serverURL + getuserstate, form);
                StartCoroutine(Coroutine_GetUserState(www,gamedata));
            }
        }

        IEnumerator Coroutine_UserRank(WWW www,System.Action<string> action)
        {
            yield return www;
            if(string.IsNullOrEmpty(www.error))
            {
                if(action != null)
                {
                    action(www.text);
                }
            }
        }

        IEnumerator Coroutine_GetUserData(WWW www)
        {
            yield return www;
            if(string.IsNullOrEmpty(www.error))
            {
                // One reply can feed up to three panels. Each is updated only if it is active in
                // the hierarchy when the reply arrives, so a panel closed in the meantime misses
                // the data.
                if (UIManager.Instance.clanPanel.topClanPanel.topClanDetailPanel.gameObject.activeInHierarchy)
                {
                    UIManager.Instance.clanPanel.topClanPanel.topClanDetailPanel.SetClanMembers(www.text);
                }
                if(UIManager.Instance.clanPanel.myClanPanel.myClanMemberPanel.gameObject.activeInHierarchy)
                {
                    UIManager.Instance.clanPanel.myClanPanel.myClanMemberPanel.SetMyClanMembers(www.text);
                }
                if(UIManager.Instance.clanPanel.myClanWarPanel.gameObject.activeInHierarchy)
                {
                    UIManager.Instance.clanPanel.myClanWarPanel.SetClanMemberInList(www.text);
                }
            }
        }

        IEnumerator Coroutine_SetUserData(WWW www)
        {
            yield return www;
            if(www.text == "success")
            {
                if(!PlayerPrefs.HasKey("isSetUserData"))
                {
                    PlayerPrefs.SetString("isSetUserData", www.text);
                }
            }
        }

        IEnumerator Coroutine_UpdateUserKills(WWW www)
        {
            yield return www;
        }

        IEnumerator Coroutine_UpdateUserDeath(WWW www)
        {
            yield return www;
        }

        IEnumerator Coroutine_GetTopUser(WWW www , System.Action<string> action)
        {
            yield return www;
            if(string.IsNullOrEmpty(www.error))
            {
                if(action != null)
                {
                    action(www.text);
                }
            }
        }

        IEnumerator Coroutine_UpdateUserRoundWin(WWW www)
        {
            yield return www;
        }

        IEnumerator Coroutine_UpdateDisplayName(WWW www)
        {
            yield return www;
        }

        IEnumerator Coroutine_SetUserState(WWW www, string jsondata)
        {
            yield return www;
            if(!string.IsNullOrEmpty(www.error))
            {
            }
            else if(string.IsNullOrEmpty(www.text) && www.text == "success")
            {
            }
        }

        /// <summary>
        /// Polls isDone each frame instead of yielding the WWW, so the wait can be capped.
        /// </summary>
        IEnumerator Coroutine_GetUserState(WWW www,System.Action<string> gamedata)
        {
            DebugHelper.Log("Waiting for user state response...");
            // timer sums frame times since the wait began; failed records whether the cap was
            // reached.
            float timer = 0.0f;
            float timeout = 10.0f;
            bool failed = false;
            while (!www.isDone)
            {
                // The check runs before the frame's time is added, so with timeout 10 the loop
                // gives up on the first frame after more than 10 seconds have passed; at a steady
                // 60 fps that is about the 601st check.
                if (timer > timeout)
                {
                    failed = true;
                    break;
                }
                timer += Time.deltaTime;
                yield return null;
            }

            if (!failed)
            {

                // Any reply with a null error, even one with an empty body, is passed on as text;
                // a reply with an error is reported as null.
                if (www.error == null)
                {
                    DebugHelper.Log("Get User State Responce:" + www.text + "   Error:" + www.error);
                    if(gamedata != null)
                    {
                        gamedata(www.text);
                    }
                }
                else if (gamedata != null)
                {
                    gamedata(null);
                }
            }
            else
            {
                DebugHelper.Log("Dispose user state server request-----<<<<<------");
                // On timeout the request is disposed, and the callback receives null just as it
                // would for a network error.
                www.Dispose();
                if (gamedata != null)
                {
                    gamedata(null);
                }
            }
        }


        /// <summary>
        /// Same three authentication fields as the clan requests; they are left out when the UID is
        /// null or empty.
        /// </summary>
        void AddAuthenticationData(WWWForm form)
        {
            if (!string.IsNullOrEmpty(UserProfileInfo.UID))
            {
                form.AddField("ah", Cryptography.GenerateMD5(UserProfileInfo.UID));
                form.AddField("uu", UserProfileInfo.UID);
                form.AddField("rnd", Cryptography.number);
            }
        }
    }
}
