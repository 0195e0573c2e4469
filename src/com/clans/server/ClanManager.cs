namespace com.clans.server
{
    using com.ixnenor.mazemilitia;
    using torrelio.ui.mazemilitia;
    using System.Collections;
    using UnityEngine;
    using UIManager = com.clans.UI.UIManager;

    public class ClanManager : MonoBehaviour
    {
        public static ClanManager Instance;

        /// <summary>
        /// Endpoint suffixes appended to Server.Instance.serverURL. They have no default here, and
        /// an unset suffix is concatenated as empty, which sends the request to the base URL
        /// itself.
        /// </summary>
        public string createclanRequest;
        public string joinclanRequest;
        public string userclanidRequest;
        public string clandataRequest;
        public string removeclanRequest;
        public string clanrankRequest;
        public string topclansRequest;
        public string kickandleaveRequest;
        public string quickjoinRequest;
        public string quickjoinstopRequest;
        public string quickfetchRequest;
        public string quickfetchstopRequest;
        public string startWarRequest;
        public string sendclantimeRequest;
        public string warMatchRequest;

        public string updateClanScoreWinRequest;
        public string updateClanScoreLoseRequest;

        string myClanId;
        /// <summary>
        /// The setter has a side effect: every assignment calls GetClanData, which sends a request
        /// only for a non-empty id, so assigning null or "" just clears the value. Assigning the
        /// same id again sends another fetch.
        /// </summary>
        public string MyClanId
        {
            get
            {
                return myClanId;
            }
            set
            {
                myClanId = value;
                GetClanData(myClanId);
            }
        }

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        /// <summary>
        /// Clears the clan id on disable; through the setter this sends no request because the
        /// value is null.
        /// </summary>
        private void OnDisable()
        {
            MyClanId = null;
        }

        /// <summary>
        /// Skips silently when uid or display_name is null or empty. On a "success" reply the
        /// coroutine deducts the create price and takes the current user's UID as the new clan id.
        /// </summary>
        public void CreateClan(string uid, string display_name, int iconid)
        {
            if (!string.IsNullOrEmpty(uid) && !string.IsNullOrEmpty(display_name))
            {
                WWWForm form = new WWWForm();
                AddAuthenticationData(form);
                form.AddField("uid", uid);
                form.AddField("display_name", display_name);
                form.AddField("iconid",iconid);
                WWW www = new WWW(Server.Instance.serverURL + createclanRequest, form);
                StartCoroutine(Coroutine_CreateClan(www,iconid));
            }
        }

        public void JoinClan(string uid, string clanid)
        {
            if (!string.IsNullOrEmpty(uid) && !string.IsNullOrEmpty(clanid))
            {
                WWWForm form = new WWWForm();
                AddAuthenticationData(form);
                form.AddField("uid", uid);
                form.AddField("clanid", clanid);
                WWW www = new WWW(Server.Instance.serverURL + joinclanRequest, form);
                StartCoroutine(Coroutine_JoinClan(www));
            }
        }

        /// <summary>
        /// Used after a join and callable directly to restore the clan id; the reply handler
        /// decides whether a clan exists.
        /// </summary>
        public void GetUserClanID(string uid)
        {
            if (!string.IsNullOrEmpty(uid))
            {
                WWWForm form = new WWWForm();
                AddAuthenticationData(form);
                form.AddField("uid", uid);
                WWW www = new WWW(Server.Instance.serverURL + userclanidRequest, form);
                StartCoroutine(Coroutine_UserClanID(www));
            }
        }

        public void GetClanData(string clanid)
        {
            if (!string.IsNullOrEmpty(clanid))
            {
                WWWForm form = new WWWForm();
                AddAuthenticationData(form);
                form.AddField("clanid", clanid);
                WWW www = new WWW(Server.Instance.serverURL + clandataRequest, form);
                StartCoroutine(Coroutine_ClanData(www));
            }
        }

        public void RemoveClan(string clanid)
        {
            if (!string.IsNullOrEmpty(clanid))
            {
                WWWForm form = new WWWForm();
                AddAuthenticationData(form);
                form.AddField("clanid", clanid);
                WWW www = new WWW(Server.Instance.serverURL + removeclanRequest, form);
                StartCoroutine(Coroutine_RemoveClan(www));
            }
        }

        /// <summary>
        /// No input check here: any score, including a negative one, is posted.
        /// </summary>
        public void GetClanRank(int clanscore)
        {
            WWWForm form = new WWWForm();
            AddAuthenticationData(form);
            form.AddField("clanscore", clanscore);
            WWW www = new WWW(Server.Instance.serverURL + clanrankRequest, form);
            StartCoroutine(Coroutine_ClanRank(www));
        }

        /// <summary>
        /// Zero or negative counts send nothing.
        /// </summary>
        public void TopClans(int topcounts)
        {
            if (topcounts > 0)
            {
                WWWForm form = new WWWForm();
                AddAuthenticationData(form);
                form.AddField("topcounts", topcounts);
                WWW www = new WWW(Server.Instance.serverURL + topclansRequest, form);
                StartCoroutine(Coroutine_TopClans(www));
            }
        }

        /// <summary>
        /// Kick and leave share this one request; which case happened is worked out in the reply
        /// handler from MyClanId.
        /// </summary>
        public void KickorLeave(string uid, string clanid)
        {
            if (!string.IsNullOrEmpty(uid) && !string.IsNullOrEmpty(clanid))
            {
                WWWForm form = new WWWForm();
                AddAuthenticationData(form);
                form.AddField("uid", uid);
                form.AddField("clanid", clanid);
                WWW www = new WWW(Server.Instance.serverURL + kickandleaveRequest, form);
                StartCoroutine(Coroutine_KickAndLeave(www));
            }
        }

        public void QuickFetch(string clanid)
        {
            if(!string.IsNullOrEmpty(clanid))
            {
                WWWForm form = new WWWForm();
                AddAuthenticationData(form);
                form.AddField("clanid", clanid);
                
                WWW www = new WWW(Server.Instance.serverURL + quickfetchRequest, form);
                StartCoroutine(Coroutine_QuickFetch(www));
            }
        }

        public void StopQuickFetch(string clanid)
        {
            if(!string.IsNullOrEmpty(clanid))
            {
                WWWForm form = new WWWForm();
                AddAuthenticationData(form);
                form.AddField("clanid", clanid);
                WWW www = new WWW(Server.Instance.serverURL + quickfetchstopRequest, form);
                StartCoroutine(Coroutine_StopQuickFetch(www));
            }
        }

        public void QuickJoin(string uid)
        {
            if(!string.IsNullOrEmpty(uid))
            {
                WWWForm form = new WWWForm();
                AddAuthenticationData(form);
                form.AddField("uid", uid);
                WWW www = new WWW(Server.Instance.serverURL + quickjoinRequest, form);
                StartCoroutine(Coroutine_QuickJoin(www));
            }
        }

        public void StopQuickJoin(string uid)
        {
            if(!string.IsNullOrEmpty(uid))
            {
                WWWForm form = new WWWForm();
                AddAuthenticationData(form);
                form.AddField("uid", uid);
                WWW www = new WWW(Server.Instance.serverURL + quickjoinstopRequest, form);
                StartCoroutine(Coroutine_StopQuickJoin(www));
            }
        }

        public void StartWar(string clanid)
        {
            if(!string.IsNullOrEmpty(clanid))
            {
                WWWForm form = new WWWForm();
                AddAuthenticationData(form);
                form.AddField("clanid", clanid);
                WWW www = new WWW(Server.Instance.serverURL + startWarRequest, form);
                StartCoroutine(Coroutine_StartWar(www));
            }
        }

        public void SendClanTime(string uid , string timer)
        {
            if(!string.IsNullOrEmpty(uid) && !string.IsNullOrEmpty(timer))
            {
                WWWForm form = new WWWForm();
                AddAuthenticationData(form);
                form.AddField("uid", uid);
                form.AddField("timer", timer);
                WWW www = new WWW(Server.Instance.serverURL + sendclantimeRequest, form);
                StartCoroutine(Coroutine_SendClanTimer(www));
            }
        }

        /// <summary>
        /// Posts only the clan id; the reply is awaited but its body is not read.
        /// </summary>
        public void UpdateClanScoreWin(string clanid)
        {
            if(!string.IsNullOrEmpty(clanid))
            {
                WWWForm form = new WWWForm();
                AddAuthenticationData(form);
                form.AddField("clanid", clanid);
                WWW www = new WWW(Server.Instance.serverURL + updateClanScoreWinRequest, form);
                StartCoroutine(Coroutine_UpdateClanScoreWin(www));
            }
        }

        public void UpdateClanScoreLose(string clanid)
        {
            if(!string.IsNullOrEmpty(clanid))
            {
                WWWForm form = new WWWForm();
                AddAuthenticationData(form);
                form.AddField("clanid", clanid);
                WWW www = new WWW(Server.Instance.serverURL + updateClanScoreLoseRequest, form);
                StartCoroutine(Coroutine_UpdateClanScoreLose(www));
            }
        }

        /// <summary>
        /// Acts only when the body is exactly "success"; any other body or a network error leaves
        /// cash, the clan id and the UI untouched.
        /// </summary>
        IEnumerator Coroutine_CreateClan(WWW www, int iconNo)
        {
            yield return www;
            if (www.text == "success")
            {
                // The price is read from the create panel when the reply arrives, not when the
                // request was sent, and the deduction is then saved through SaveGameData(false).
                DataManager.Instance.Gamedata.Cash -= UIManager.Instance.clanPanel.createClanPanel.createClanPrice;
                DataManager.Instance.SaveGameData(false);
                // The clan id is set to the creator's own UID, so a clan created here is known by
                // its owner's UID on this client; the assignment also fetches the clan data.
                MyClanId = UserProfileInfo.UID;
                UIManager.Instance.clanPanel.headerButtonPanel.CheckForClanJoin();
                UIManager.Instance.clanPanel.ChangeClanPanels(false, true, false, false);
                UIManager.Instance.clanPanel.createClanPanel.clanName.text = null;
            }
        }

        /// <summary>
        /// A successful join does not return the clan id, so it is looked up again with
        /// GetUserClanID for the current user's UID.
        /// </summary>
        IEnumerator Coroutine_JoinClan(WWW www)
        {
            yield return www;
            if (www.text == "success")
            {
                GetUserClanID(UserProfileInfo.UID);
            }
        }

        IEnumerator Coroutine_UserClanID(WWW www)
        {
            yield return www;
            // An empty body or the literal text "null" is treated as no clan. Anything else
            // becomes the clan id, which also triggers a clan data fetch.
            if (!string.IsNullOrEmpty(www.text) && www.text != "null")
            {
                MyClanId = www.text;
                UIManager.Instance.clanPanel.headerButtonPanel.CheckForClanJoin();
                UIManager.Instance.clanPanel.ChangeClanPanels(false, true, false, false);
            }
        }

        IEnumerator Coroutine_ClanData(WWW www)
        {
            yield return www;
            if (!string.IsNullOrEmpty(www.text))
            {
                UIManager.Instance.clanPanel.myClanPanel.myClanMemberPanel.SetMyClanData(www.text);
            }
        }

        IEnumerator Coroutine_RemoveClan(WWW www)
        {
            yield return www;
            if (www.text == "success")
            {
                // Clearing the id sends no fetch; the panels are switched with the same arguments
                // used after leaving a clan.
                MyClanId = null;
                UIManager.Instance.clanPanel.headerButtonPanel.CheckForClanJoin();
                UIManager.Instance.clanPanel.ChangeClanPanels(true, false, false, false);
            }
        }

        IEnumerator Coroutine_ClanRank(WWW www)
        {
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                // Stores the body as text in clanRank without parsing it.
                UIManager.Instance.clanPanel.myClanPanel.myClanMemberPanel.clanRank = www.text;
            }
        }

        IEnumerator Coroutine_TopClans(WWW www)
        {
            yield return www;
            if(string.IsNullOrEmpty(www.error))
            {
                 UIManager.Instance.clanPanel.topClanPanel.topClanBasePanel.TopClanResponse(www.text);
            }
        }

        IEnumerator Coroutine_KickAndLeave(WWW www)
        {
            yield return www;

            if(string.IsNullOrEmpty(www.error) && www.text == "success")
            {
                // When MyClanId equals this user's UID the user is treated as the clan's creator
                // (as set in Coroutine_CreateClan), so removing a member just refreshes the clan
                // data. Otherwise the user is taken to have left: the id is cleared and the panels
                // reset.
                if(MyClanId == UserProfileInfo.UID)
                {
                    if(!string.IsNullOrEmpty(MyClanId))
                    {
                        GetClanData(MyClanId);
                    }

                }
                else
                {
                    MyClanId = null;
                    UIManager.Instance.clanPanel.headerButtonPanel.CheckForClanJoin();
                    UIManager.Instance.clanPanel.ChangeClanPanels(true, false, false, false);
                }
            }
        }

        IEnumerator Coroutine_QuickFetch(WWW www)
        {
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                // Any reply without a network error, whatever its body, moves on to FetchAndJoin.
                FetchAndJoin();
            }
        }

        IEnumerator Coroutine_QuickJoin(WWW www)
        {
            yield return www;
        }

        IEnumerator Coroutine_StopQuickJoin(WWW www)
        {
            yield return www;
        }
        IEnumerator Coroutine_StopQuickFetch(WWW www)
        {
            yield return www;
            // Refreshes clan data after stopping, but only while the user still has a clan id.
            if (string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(MyClanId))
            {
                GetClanData(MyClanId);
            }
        }

        IEnumerator Coroutine_StartWar(WWW www)
        {
            yield return www;
        }

        IEnumerator Coroutine_SendClanTimer(WWW www)
        {
            yield return www;
        }

        IEnumerator Coroutine_UpdateClanScoreWin(WWW www)
        {
            yield return www;
        }

        IEnumerator Coroutine_UpdateClanScoreLose(WWW www)
        {
            yield return www;
        }

        /// <summary>
        /// True for any non-empty MyClanId; no server check is made.
        /// </summary>
        public bool isInClan()
        {
            if(!string.IsNullOrEmpty(MyClanId))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds three authentication fields taken from UserProfileInfo and Cryptography. When the
        /// UID is null or empty nothing is added, and the request is still sent without them.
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

        /// <summary>
        /// Sends a GET with no form and no authentication fields to the fixed "fetchAndJoin"
        /// endpoint, and shows a loading message on the member panel before waiting for the reply.
        /// </summary>
        public void FetchAndJoin()
        {
            string fetchandjoinURL = Server.Instance.serverURL + "fetchAndJoin";
            WWW www = new WWW(fetchandjoinURL);
            UIManager.Instance.clanPanel.myClanPanel.myClanMemberPanel.loadingPanel.SetLoadingText("Fetching Player...");
            StartCoroutine(Coroutine_FetchAndJoin(www));
        }

        IEnumerator Coroutine_FetchAndJoin(WWW www)
        {
            yield return www;
        }

        /// <summary>
        /// Sends a GET with no authentication fields to the warMatchRequest endpoint.
        /// </summary>
        public void StartWarMatching()
        {
            WWW www = new WWW(Server.Instance.serverURL + warMatchRequest);
            StartCoroutine(Coroutine_WarMatching(www));
        }

        IEnumerator Coroutine_WarMatching(WWW www)
        {
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
            }
        }
    }
}
