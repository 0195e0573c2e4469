/*
 * Drives Facebook sign-in for the game and hangs the follow-on work off it: initialising the SDK,
 * getting read and then publish permissions, fetching the profile, caching friend lists to disk,
 * posting and reading leaderboard scores, and logging out. Most work is asynchronous: each public
 * method starts a Facebook call, and a private callback continues the chain. A successful read
 * login leads to profile fetch and Cognito login, and the profile result in turn can trigger the
 * friend sync. Pending callbacks live in single instance fields, so a newer request of the same
 * kind replaces an older one. Logged-in user data is shared through the static UserProfileInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Facebook.Unity;
using MovementEffects;
using UnityEngine;
using Ixnenor.MazeMilitia.Gameplaycode;
using com.ixnenor.mazemilitia;
using torrelio.ui.mazemilitia;
using Newtonsoft.Json;
using Dispatcher = UnityToolbag.Dispatcher;
using DataManager = torrelio.ui.mazemilitia.DataManager;

namespace com.ixnenor.mazemilitia
{
    public class MyFB : MonoBehaviour
    {
        private static readonly List<string> publishPermission = new List<string>() {"publish_actions"}; //Must be super set of publish permission 
        /// <summary>
        /// HaveReadPermissions is true only when the current token holds every one of these three.
        /// </summary>
        private static readonly List<string> readPermission = new List<string>() {"public_profile", "user_friends", "email"};

        /// <summary>
        /// Set by the first instance to run Awake; later instances leave it unchanged and are not
        /// destroyed here.
        /// </summary>
        public static MyFB Instance;

        /// <summary>
        /// Remembered by FbInit because InitCallback runs later and has no parameter to carry this
        /// choice.
        /// </summary>
        private bool _requestPublishPermission;
        /// <summary>
        /// Only one pending read-login callback is kept, so a second LoginWithReadPermission before
        /// the first answers replaces it.
        /// </summary>
        private Action _loginCallback;
        private Action _publishLoginCallback;

        /// <summary>
        /// Guards GetFriends against overlapping syncs; it stays true across the friends and
        /// invitable-friends steps and is cleared on their error paths or after the invitable list
        /// is saved.
        /// </summary>
        public bool gettingFriendsInfo;

        /// <summary>
        /// Only the most recent GetSocialLeaderboard caller receives the result.
        /// </summary>
        private Action<List<UserScoreInfo>> _actionOnLeaderboardResult;

        /// <summary>
        /// Counted in one-second polls by CheckForSuccessfulLogout, so the default of 10 waits
        /// about ten seconds.
        /// </summary>
        public int logoutTimeout = 10;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        /// <summary>
        /// Entry point for the login chain. When the SDK is not yet initialised, the rest happens
        /// in InitCallback; otherwise the app is activated and the method either logs in or tops up
        /// missing permissions straight away.
        /// </summary>
        public void FbInit(bool requestPublishPermission=true)
        {
            _requestPublishPermission = requestPublishPermission;
		    DebugHelper.Log("FB Init ma avi gayu");
            if (!FB.IsInitialized)
            {
				DebugHelper.Log("FB Init calling");
                FB.Init(InitCallback, OnHideUnity);
            }
            else
            {
				DebugHelper.Log("FB init che j activating app");
                FB.ActivateApp();
                if(!FB.IsLoggedIn)
                {
					DebugHelper.Log("FB Login nathi login read calling");
                    // Publish permission is asked for only after the read login answers, because
                    // LoginWithPublishHelper checks FB.IsLoggedIn first.
                    LoginWithReadPermission(() => LoginWithPublishHelper(requestPublishPermission));
                }
                else
                {
					LoggedInButGetPermissions(requestPublishPermission);
                }
            }
        }

        /// <summary>
        /// Requests publish permission only if the user is logged in, the caller wants it, and the
        /// token lacks it, so repeated calls do not prompt again.
        /// </summary>
        private void LoginWithPublishHelper(bool requestPublishPermission)
        {
            if (FB.IsLoggedIn && requestPublishPermission && !HavePublishPermission())
            {
                LoginWithPublishPermission();
            }
        }

        /// <summary>
        /// Used when a session already exists: a missing read permission triggers a new read login,
        /// which then chains to publish; otherwise it goes straight to the publish check.
        /// </summary>
        private void LoggedInButGetPermissions(bool requestPublishPermission)
        {
            if (!HaveReadPermissions())
            {
                LoginWithReadPermission(() => LoginWithPublishHelper(requestPublishPermission));
            }
            else
            {
                LoginWithPublishHelper(requestPublishPermission);
            }
        }

        /// <summary>
        /// Runs after FB.Init. With no session it starts the read login. With an existing session
        /// it re-checks permissions and directly does the logged-in UI, profile fetch and Cognito
        /// login that AuthCallBackRead would otherwise do.
        /// </summary>
        private void InitCallback()
        {
			DebugHelper.Log("FB Init callback : "+FB.IsInitialized);
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
                if (!FB.IsLoggedIn)
                {
					DebugHelper.Log("FB Login read calling");
					// Copied into a local so the lambda keeps the value current at this moment,
					// even if FbInit later changes the field.
					var requestPublishPermission = _requestPublishPermission;
                    LoginWithReadPermission(() => LoginWithPublishHelper(requestPublishPermission));
                }
                else
                {
                    LoggedInButGetPermissions(_requestPublishPermission);
                    DebugHelper.Log("FB already logged in in init callback");
                    StartGameUI.Instance.UserLoggedIn();
                    StartGameUI.Instance.EnableMainUI();
                    
                    GetPlayerInfo();
                    LoginTOAWSCognito(true);
                }
            }
        }

        private void OnHideUnity(bool isGameShown)
        {
            if (!isGameShown)
            {
                // Pause the game - we will need to hide
                Time.timeScale = 0;
            }
            else
            {
                // Resume the game - we're getting focus again
                Time.timeScale = 1;
            }
        }

        #region FB Login
        public void LoginWithReadPermission(Action callback = null)
        {
            _loginCallback = callback;
            FB.LogInWithReadPermissions(readPermission, AuthCallBackRead);
        }
        public void LoginWithPublishPermission(Action callback = null)
        {
            _publishLoginCallback = callback;
            FB.LogInWithPublishPermissions(publishPermission, AuthCallbackPublish);
        }

        /// <summary>
        /// On success the caller's callback runs once and is cleared, then the saved kill count is
        /// posted. That post only goes through if the token now holds every publish permission.
        /// </summary>
        private void AuthCallbackPublish(ILoginResult result)
        {
            if (result.Error == null)
            {
                if (_publishLoginCallback != null)
                {
                    _publishLoginCallback();
                    _publishLoginCallback = null;
                }
                SaveMyScoreToFbLeaderboard(DataManager.Instance.Gamedata.Kills);
				DebugHelper.Log("Publish permission mali");
                // The loading screen is hidden here only when AWS has already authorised the user;
                // otherwise it stays up.
                if(AWSManager.Instance.isUserAuthorized){
                    StartScreenUIManager.Instance.EnableLoadingScreen(false);
                }
            }
            else
            {
				DebugHelper.Log("Publish permission : kadach net bandh che");
                MainMenuManager.Instance.mainMenuHeading.gameObject.SetActive(true);
                StartGameUI.Instance.ShowInternetPopup(null, false, false);
                // On failure the stored publish callback is neither run nor cleared. The loading
                // screen is hidden one second after the internet popup appears.
                this.InvokeAction(()=>
                {
                    StartScreenUIManager.Instance.EnableLoadingScreen(false);
                }, 1);
            }
        }
        /// <summary>
        /// The main UI is enabled first whatever the outcome. Without an error, a logged-in result
        /// starts the profile fetch and Cognito login; a cancelled login just restores the menu
        /// heading.
        /// </summary>
        private void AuthCallBackRead(ILoginResult result)
        {
            StartGameUI.Instance.EnableMainUI();
            if (result.Error == null)
            {
                if (FB.IsLoggedIn)
                {
					DebugHelper.Log ("FB Login successful now calling cognito");
                   
                    GetPlayerInfo();
                    LoginTOAWSCognito(true);
                    
                    StartGameUI.Instance.UserLoggedIn();
                    // Records that a Facebook login has succeeded; ActionOnLogoutSuccess deletes
                    // this key again.
                    if (PlayerPrefs.GetString("isFBLogin")!="success") {
                        PlayerPrefs.SetString("isFBLogin","success");
                    }
                }
                else
                {
                    DebugHelper.Log("User cancelled login");
                    MainMenuManager.Instance.mainMenuHeading.gameObject.SetActive(true);
                    this.InvokeAction(()=>
                    {
                        StartScreenUIManager.Instance.EnableLoadingScreen(false);
                    }, 1);
                }
                
                // The caller's callback runs on both a successful and a cancelled login, but not
                // on an error, where it stays stored.
                if (_loginCallback != null)
                {
                    _loginCallback();
                    _loginCallback = null;
                }

            }
            else
            {
				DebugHelper.Log("Read permission : kadach net bandh che");
                MainMenuManager.Instance.mainMenuHeading.gameObject.SetActive(true);
                StartGameUI.Instance.ShowInternetPopup(null, false, false);
                this.InvokeAction(()=>
                {
                    StartScreenUIManager.Instance.EnableLoadingScreen(false);
                }, 1);
            }
        }

        #endregion

        #region Aws Login
        /// <summary>
        /// Proceeds to Cognito when a profile UID is already known or the caller says a Facebook
        /// login just finished, passing the current token's user id and token string. Otherwise it
        /// restarts the whole chain through FbInit with publish permission requested.
        /// </summary>
        public void LoginTOAWSCognito(bool actionAfterFBLogin = false)
        {
            if (!String.IsNullOrEmpty(UserProfileInfo.UID) || actionAfterFBLogin)
			{
	            AWSManager.Instance.InitCognitoLogin(AccessToken.CurrentAccessToken.UserId,AccessToken.CurrentAccessToken.TokenString);
	        }
	        else
	        {
	            FbInit(true);
	        }
        }
        #endregion

        #region Permission checks
        /// <summary>
        /// Starts from the login state and ANDs in each required publish permission, so it is false
        /// when logged out or when any one is missing.
        /// </summary>
        public bool HavePublishPermission()
        {
            bool flag = FB.IsLoggedIn;

            if (flag)
            {
                var thisPermission = (List<string>) AccessToken.CurrentAccessToken.Permissions;

                for (int i = 0; i < publishPermission.Count; i++)
                {
                    flag = flag && thisPermission.Contains(publishPermission[i]);
                }
            }

            return flag;
        }
        public bool HaveReadPermissions()
        {
            bool flag = FB.IsLoggedIn;

            if (flag)
            {
                var thisPermission = (List<string>)AccessToken.CurrentAccessToken.Permissions;

                for (int i = 0; i < readPermission.Count; i++)
                {
                    flag = flag && thisPermission.Contains(readPermission[i]);
                }

            }

            return flag;
        }

        /// <summary>
        /// Checks a single permission name against the current token; false when logged out.
        /// </summary>
        public bool HavePermission(string permissionString)
        {
            return FB.IsLoggedIn && ((List<string>)AccessToken.CurrentAccessToken.Permissions).Contains(permissionString);
        }

        #endregion
        #region Player Info

        /// <summary>
        /// Only queries the Graph API when public_profile was granted; the result is handled in
        /// GetPlayerInfoCallback.
        /// </summary>
        public void GetPlayerInfo()
        {
            if (HavePermission("public_profile"))
            {
                string cachedPicUrl = "me?fields=id,name,picture.fields(url).height(256).width(256)";
                try
                {
                    FB.API(cachedPicUrl, HttpMethod.GET, GetPlayerInfoCallback);
                }
                catch (Exception)
                {
                   DebugHelper.Log("Get Player Info ma error");
                }
                
            }

        }

        /// <summary>
        /// Fills UserProfileInfo from the profile result, then starts the picture download. When an
        /// id came back, it also saves the display name, looks up the clan, reads app requests and
        /// may start the friend sync.
        /// </summary>
        private void GetPlayerInfoCallback(IGraphResult result)
        {
			DebugHelper.Log("Get facebook Player Info Callback");
            if (result.Error != null)
            {
                DebugHelper.LogError("Player info callback : " + result.Error);
            }
            else
            {
                string fbName = "";
                if (result.ResultDictionary.TryGetValue("name", out fbName))
                {
                    UserProfileInfo.UserName = fbName;
                }

                string fbId = "";
                if (result.ResultDictionary.TryGetValue("id", out fbId))
                {
                    // UID is taken from the access token rather than from the returned id; the
                    // returned id only decides whether this block runs.
                    UserProfileInfo.UID = AccessToken.CurrentAccessToken.UserId;
                }
				
                // No size arguments are passed, so for a UID of "42" the query is "/42/picture".
                string piccUrl = GetPictureQuery(UserProfileInfo.UID);
                FBGraphUtility.instance.LoadImgFromGraphURL(piccUrl, delegate(Texture pictureTexture)
                {
                    if (pictureTexture != null)
                    {
                        UserProfileInfo.ProfilePicture = pictureTexture;
                    }            
                });

                if (!string.IsNullOrEmpty(fbId))
                {
                    SaveUserDisplayName(UserProfileInfo.UserName);
                    com.clans.server.ClanManager.Instance.GetUserClanID(UserProfileInfo.UID);
                    FBAppRequestReader.Instance.StartReadingRequest();
                    // The user record is sent only while the isSetUserData key is absent; logout
                    // deletes that key so it is sent again after the next login.
                    if (!PlayerPrefs.HasKey("isSetUserData"))
                    {
                        com.clans.server.UserManager.Instance.SetUserData(UserProfileInfo.UID, UserProfileInfo.UserName);
                    }
                }
                // Friends are refreshed only with user_friends permission and when
                // IsGetFriendsAllowed says the cache is missing or stale.
                if (HavePermission("user_friends") && IsGetFriendsAllowed())
                {
                    GetFriends();
                }
            }
        }

        /// <summary>
        /// Allows a refresh when no friends file exists, when no sync time was ever stored, or when
        /// more than an hour has passed since the stored time. The TotalDays test cannot be true
        /// without the TotalHours test also being true, so a sync 90 minutes ago allows a refresh,
        /// while one 30 minutes ago does not.
        /// </summary>
        private bool IsGetFriendsAllowed()
        {
            bool allowed = FBFriendsData.IsFileExists() == false;
            if (!allowed && PlayerPrefs.HasKey("fbFriendSyncTime"))
            {
                // The sync time is stored as the string form of DateTime.ToBinary, so it is read
                // back through Convert.ToInt64 and DateTime.FromBinary.
                DateTime lastSavedTime = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("fbFriendSyncTime")));
                TimeSpan getTime = DateTime.Now.Subtract(lastSavedTime);

                if (getTime.TotalDays > 1 || getTime.TotalHours > 1)
                {
                    allowed = true;
                }
            }
            else
            {
                allowed = true;
            }
            return (allowed);
        }

        #endregion
        #region DisplayName

        /// <summary>
        /// Writes the name only the first time, while fbNameSet is 0, unless compulsary is true.
        /// Setting fbNameSet to 1 stops later profile fetches from overwriting a name the player
        /// changed.
        /// </summary>
        public void SaveUserDisplayName(string playerName,bool compulsary = false)
        {
            if (PlayerPrefs.GetInt("fbNameSet", 0) == 0 || compulsary)
            {
				DataManager.Instance.Gamedata.playerProfile.playerName = playerName;
                PlayerPrefs.SetInt("fbNameSet", 1);
                StartCoroutine(SaveUserDisplaynameCoroutine(playerName));
            }
        }
        public void SaveCurrentDisplayName()
        {
            SaveUserDisplayName(UserProfileInfo.UserName, true);
        }
        /// <summary>
        /// Saves game data at once, but the heading text can only be set once MainMenuManager
        /// exists, so it polls every two frames until it does.
        /// </summary>
        IEnumerator SaveUserDisplaynameCoroutine(string name)
        {
			DataManager.Instance.Gamedata.playerProfile.playerName = name;
			DataManager.Instance.SaveGameData();
            while (MainMenuManager.Instance == null)
            {
                yield return null;
                yield return null;
            }
            MainMenuManager.Instance.mainMenuHeading.SetTextInUI(name);
        }
        #endregion

        #region FriendsData

        /// <summary>
        /// Marks the sync as running before the answer arrives, so a second call while the request
        /// is in flight does nothing.
        /// </summary>
        public void GetFriends()
        {
            if (!gettingFriendsInfo)
            {
                string query = "me?fields=friends.fields(id,name)";
                FB.API(query, HttpMethod.GET, GetFriendsCallback);
                gettingFriendsInfo = true;
            }
        }
        /// <summary>
        /// Parses the friend list on the main thread, then builds and saves the file on a worker
        /// thread. It chains on to the invitable-friends request without waiting for that thread.
        /// </summary>
        private void GetFriendsCallback(IGraphResult result)
        {
            if (result.Error != null)
            {
                gettingFriendsInfo = false;
                DebugHelper.LogError(result.Error);
            }
            else
            {
                var parser = JsonConvert.DeserializeObject<FBFriendRequestParser.FriendRequestParser>(result.RawResult);
                // Checked before the thread starts, so the worker uses the file state seen at
                // callback time.
                bool fileExists = FBFriendsData.IsFileExists();

                var newThread = new Thread(delegate()
                {
                    #region Friend Thread
                    // With an existing file, each returned friend keeps the FPriority saved for
                    // the same FId. For example, if the file has id "7" with priority 3 and the
                    // new list contains "7", the rebuilt entry gets 3. Ids not in the file keep
                    // the default of a new Friend.
                    if (fileExists)
                    {
                        try
                        {
                            FBFriendsData fdata = FBFriendsData.Load();
			    
                            // An empty returned list leaves the existing file untouched and
                            // records no sync time.
                            if (parser.friends.data.Count > 0)
                            {
                                FBFriendsData nFdata = new FBFriendsData();
                                Friend[] fList = new Friend[parser.friends.data.Count];

                                for (int i = 0; i < parser.friends.data.Count; i++)
                                {
                                    Friend newFriend = new Friend();
                                    newFriend.FId = parser.friends.data[i].id;
                                    newFriend.FName = parser.friends.data[i].name;
                                    for (int j = 0; j < fdata.Friends.Length; j++)
                                    {
                                        if (fdata.Friends[j].FId == parser.friends.data[i].id)
                                        {
                                            newFriend.FPriority = fdata.Friends[j].FPriority;
                                            break;
                                        }
                                    }
			
                                    fList[i] = newFriend;
                                }
                                nFdata.Friends = fList;
                                nFdata.Save(nFdata);
                                // The sync-time write goes through the dispatcher so PlayerPrefs
                                // is touched from Unity's main thread rather than this worker
                                // thread.
                                Dispatcher.Invoke(SaveFBFriendSyncTime);
                            }
                        }
                        catch (Exception e)
                        {
                            gettingFriendsInfo = false;
                            DebugHelper.LogError("friend Data not Loaded :" + e.Message);
                        }
                    }
                    else
                    {
                        // With no file yet, every friend starts at priority 0. An empty list
                        // creates no file, so IsGetFriendsAllowed will keep allowing a sync.
                        if (parser.friends.data.Count > 0)
                        {
                            try
                            {
                                FBFriendsData nFdata = new FBFriendsData();
                                Friend[] fList = new Friend[parser.friends.data.Count];

                                for (int i = 0; i < parser.friends.data.Count; i++)
                                {
                                    Friend newFriend = new Friend();
                                    newFriend.FId = parser.friends.data[i].id;
                                    newFriend.FName = parser.friends.data[i].name;
                                    newFriend.FPriority = 0;
                                    fList[i] = newFriend;
                                }
                                nFdata.Friends = fList;
                                nFdata.Save(nFdata);
                                Dispatcher.Invoke(SaveFBFriendSyncTime);
                            }
                            catch (Exception e)
                            {
                                gettingFriendsInfo = false;
                                DebugHelper.Log("New friend File Creation Error: " + e.Message);
                            }
                        }

                    }
                    parser = null;
                    #endregion Friend Thread
                });
                newThread.Start();

                // This is the step that usually clears gettingFriendsInfo; without user_friends it
                // is cleared here instead.
                if (HavePermission("user_friends"))
                {
                    GetInvitableFriends();
                }
                else
                {
                    gettingFriendsInfo = false;
                }
            }
        }

        /// <summary>
        /// Saves the current time in the same ToBinary string form that IsGetFriendsAllowed parses.
        /// </summary>
        void SaveFBFriendSyncTime()
        {
            PlayerPrefs.SetString("fbFriendSyncTime", DateTime.Now.ToBinary().ToString());
        }

        /// <summary>
        /// The large limit asks for the whole invitable list in one response, with each person's
        /// picture URL.
        /// </summary>
        public void GetInvitableFriends()
        {
            string query = "me?fields=invitable_friends.limit(50000).fields(id,name,picture.fields(url))";
            FB.API(query, HttpMethod.GET, GetInvitableFriendsCallback);
        }
        /// <summary>
        /// Treats an error or a missing invitable_friends key as a finished sync. Otherwise the
        /// list is saved on a worker thread in the same way as GetFriendsCallback, with picture
        /// URLs added.
        /// </summary>
        private void GetInvitableFriendsCallback(IGraphResult result)
        {
            if (result.Error != null)
            {
                gettingFriendsInfo = false;
                DebugHelper.LogError("Invitable Friends Error : " + result.Error);
            }
            else if (!result.ResultDictionary.ContainsKey("invitable_friends"))
            {
                gettingFriendsInfo = false;
                DebugHelper.Log("Invitable Result has no value");
            }
            else
            {
                var parser = JsonConvert.DeserializeObject<FBInvitableFriendParser.InvitableFriendRequestParser>(result.RawResult);
                bool fileExists = FBInvitableFriendsData.isFileExists();

                var newThread = new Thread(delegate()
                {
                    #region Friend Thread
                    if (fileExists)
                    {
                        try
                        {
                            FBInvitableFriendsData fdata = FBInvitableFriendsData.Load();
			    
                            if (parser.invitable_friends.data.Count > 0)
                            {
                                FBInvitableFriendsData nFdata = new FBInvitableFriendsData();
                                Friend[] fList = new Friend[parser.invitable_friends.data.Count];

                                for (int i = 0; i < parser.invitable_friends.data.Count; i++)
                                {
                                    Friend newFriend = new Friend();
                                    newFriend.FId = parser.invitable_friends.data[i].id;
                                    newFriend.FName = parser.invitable_friends.data[i].name;
                                    newFriend.FPicURL = parser.invitable_friends.data[i].picture.data.url;

                                    // Unlike the friends loop, this loop does not stop at the
                                    // first match, so if the saved file holds the same id twice,
                                    // the last saved priority wins.
                                    for (int j = 0; j < fdata.Friends.Length; j++)
                                    {
                                        if (newFriend.FId == fdata.Friends[j].FId)
                                        {
                                            newFriend.FPriority = fdata.Friends[j].FPriority;
                                            DebugHelper.Log("Same id for priority exchange...");
                                           
                                        }
                                    }
                                    fList[i] = newFriend;
                                }
                                nFdata.Friends = fList;
                                nFdata.Save(nFdata);
                                // This is the normal end of a friend sync, set from the worker
                                // thread once the file is saved.
                                gettingFriendsInfo = false;
                            }
                        }
                        catch (Exception e)
                        {
                            gettingFriendsInfo = false;
                            DebugHelper.LogError("Invitable friend Data not Load :" + e.Message);
                        }
                    }
                    else
                    {
                        // A first save sets every invitable friend's priority to 0.
                        if (parser.invitable_friends.data.Count > 0)
                        {
                            try
                            {
                                FBInvitableFriendsData nFdata = new FBInvitableFriendsData();
                                Friend[] fList = new Friend[parser.invitable_friends.data.Count];

                                for (int i = 0; i < parser.invitable_friends.data.Count; i++)
                                {
                                    Friend newFriend = new Friend();
                                    newFriend.FId = parser.invitable_friends.data[i].id;
                                    newFriend.FName = parser.invitable_friends.data[i].name;
                                    newFriend.FPicURL = parser.invitable_friends.data[i].picture.data.url;
                                    newFriend.FPriority = 0;
                                    fList[i] = newFriend;
                                }
                                nFdata.Friends = fList;
                                nFdata.Save(nFdata);
                                gettingFriendsInfo = false;
                            }
                            catch (Exception e)
                            {
                                gettingFriendsInfo = false;
                                DebugHelper.Log("New Invitaion File Creation Error: " + e.Message);
                            }
                        }
                    }
                    
                    #endregion Friend Thread
                });
                newThread.Start();
            }
        }
        #endregion FriendsData

        #region Leaderboards
        /// <summary>
        /// Post my best kills info
        /// </summary>
        public void SaveMyScoreToFbLeaderboard(int kills)
        {
            // Posts only when every publish permission is held and the count is positive. A kill
            // count of 14 is sent as the form field score=14; zero or negative counts are never
            // posted.
            if (HavePublishPermission() && FB.IsLoggedIn)
            {
                if (kills > 0)
                {
                    Dictionary<string, string> scoreQuery = new Dictionary<string, string>() { { "score", kills.ToString() } };
                    FB.API("/me/scores", HttpMethod.POST, ScoreSaveCallback, scoreQuery);
                }
            }
        }

        /// <summary>
        /// Any error is handled in GetScoreCallback, which may call this method once more.
        /// </summary>
        public void GetMyScoreFromFbLeaderboard()
        {
            if(FB.IsLoggedIn)
            {
                FB.API("/me/scores", HttpMethod.GET, GetScoreCallback);
            }
        }

        /// <summary>
        /// The callback is stored before the request and is invoked from HandleScoresData, even
        /// with an empty list.
        /// </summary>
        public void GetSocialLeaderboard(Action<List<UserScoreInfo>> action)
        {
            if (FB.IsLoggedIn)
            {
                _actionOnLeaderboardResult = action;
                FB.API("/app/scores", HttpMethod.GET, GetSocialLeaderBoardCallback);
            }
        }

        void ScoreSaveCallback(IGraphResult result)
        {
            
            if(result.Error != null)
            {
                DebugHelper.LogError(result.Error);
            }
            else
            {
                DebugHelper.Log(result.RawResult);
            }
        }
        /// <summary>
        /// Counts retries for GetScoreCallback so a failing fetch is repeated at most once.
        /// </summary>
        int scoreFetchCount;
        /// <summary>
        /// First error: the count goes from 0 to 1 and the fetch is repeated. A second error finds
        /// the count at 1, resets it to 0 and stops. On success the first entry's score becomes the
        /// local kill total through UpdateKills.
        /// </summary>
        void GetScoreCallback(IGraphResult result)
        {
            if(result.Error != null)
            {
                DebugHelper.LogError(result.Error);
                if (scoreFetchCount >= 1)
                {
                    scoreFetchCount = 0;
                    return;
                }
                scoreFetchCount++;
                GetMyScoreFromFbLeaderboard();
                
            }
            else
            {
                var data = (List<object>) result.ResultDictionary["data"];
                if (data != null && data.Count > 0)
                {
                    var firstValue = (Dictionary<string, object>) data[0];
                    DebugHelper.Log(firstValue["score"]);
                    DataManager.Instance.UpdateKills(int.Parse(firstValue["score"].ToString()));
                }

            }
        }
        /// <summary>
        /// On error the leaderboard panel is hidden and the internet popup shown. A response
        /// without a data key is handled as an empty leaderboard.
        /// </summary>
        void GetSocialLeaderBoardCallback(IGraphResult result)
        {
            if (result.Error != null)
            {
                DebugHelper.LogError(result.Error);
                MainMenuManager.Instance.mainMenuHeading.fbLeaderboard.gameObject.SetActive(false);
                StartGameUI.Instance.ShowInternetPopup(null, false, false);
            }
            else
            {
                DebugHelper.Log(result.RawResult);
                List<object> data = new List<object>();
                object tempData;
                if (result.ResultDictionary.TryGetValue("data", out tempData))
                {
                    data = (List<object>)tempData;
                }
                HandleScoresData(data);
            }
        }

        #endregion

        #region HelperMethods

        /// <summary>
        /// get url of picture using facebook graph API
        /// </summary>
        /// <param name="facebookID">Facebook playerID</param>
        /// <param name="width">Width of Picture</param>
        /// <param name="height">Height of Picture</param>
        /// <param name="type">Type of picture looks like profile picture is wither diferent type for same image</param>
        /// <param name="onlyURL">If true the picture is not redirected to</param>
        public string GetPictureQuery(string facebookID, int? width = null, int? height = null, string type = null, bool onlyURL = false)
        {
            // With arguments ("42", 256, 256) the parameters build "&width=256&height=256", giving
            // "/42/picture?g&width=256&height=256". With no optional arguments, param stays empty
            // and the bare "/42/picture" is returned.
            string query = $"/{facebookID}/picture";
            string param = width != null ? "&width=" + width : string.Empty;
            param += height != null ? "&height=" + height : string.Empty;
            param += type != null ? "&type=" + type : string.Empty;
            param += onlyURL ? "&redirect=false" : string.Empty;
            if (param != string.Empty)
            {
                query += "?g" + param;//required to prefix query to show properly
            }
             
            return query;
        }

        /// <summary>
        /// Convert.ToInt32 accepts both a numeric score from the parsed JSON and the string that
        /// HandleScoresData writes back for the local player.
        /// </summary>
        public int GetScoreFromEntry(object obj)
        {
            Dictionary<string, object> entry = (Dictionary<string, object>)obj;             
            return Convert.ToInt32(entry["score"]);
        }

        public bool IsMyId(string id)
        {
            return string.Equals(id, AccessToken.CurrentAccessToken.UserId);
        }

        /// <summary>
        /// Turns raw score entries into UserScoreInfo values for the stored callback. Only the
        /// first ten entries in response order are kept, and sorting happens afterwards, so an
        /// eleventh entry is dropped even if its score is higher.
        /// </summary>
        void HandleScoresData(List<object> scoresResponse)
        {
            List<UserScoreInfo> scoreInfoList = new List<UserScoreInfo>(); 
            for (int i = 0; i < scoresResponse.Count; i++)
            {
                var entry = scoresResponse[i];
                var dict = (Dictionary<string, object>)entry;
                var user = (Dictionary<string, object>)dict["user"];
                var userId = (string)user["id"];

                if (IsMyId(userId))
                {

                    int score = GetScoreFromEntry(dict);
                    DebugHelper.Log($"Local players score on server is {score}");
                    // The local player's score is written back into the entry as a string;
                    // GetScoreFromEntry converts it again just below.
                    dict["score"] = score.ToString();//Updating
                }

                if (scoreInfoList.Count < 10)
                {
                    
                    scoreInfoList.Add(new UserScoreInfo
                    {
                        id = userId,
                        userName = (string) user["name"],
                        score = GetScoreFromEntry(dict)
                    });
                }
            }
            // UserScoreInfo compares in reverse, so scores 5, 12, 8 end up ordered 12, 8, 5.
            scoreInfoList.Sort();
            if (_actionOnLeaderboardResult != null)
            {
                _actionOnLeaderboardResult(scoreInfoList);
            }
        }
        #endregion

        /// <summary>
        /// Holds the caller's logout callback from OnFBLogout until InitiateLogout continues the
        /// logout.
        /// </summary>
        Action _onSuccess; 
        /// <summary>
        /// Does nothing when no user is logged in. Otherwise it stores the callback and shows the
        /// "Logging Out..." loading screen, giving it InitiateLogout as the action to run.
        /// </summary>
        public void OnFBLogout(Action onsuccess = null)
        {
            if (FB.IsLoggedIn)
            {
                _onSuccess = onsuccess;

                StartScreenUIManager.Instance.EnableLoadingScreen(true, InitiateLogout, 0.2f, 0.5f, null, -1, "Logging Out...");
            }
        }

       
        /// <summary>
        /// Outside the editor, the device's FCM token is removed from DynamoDB first, using the
        /// stored token when SendToDB has none. Only after that succeeds does the Facebook logout
        /// go ahead; a failure just hides the loading screen and keeps the session. In the editor
        /// this step is skipped.
        /// </summary>
        public void InitiateLogout()
        {
            if (!UnityEngine.Application.isEditor)
            {
				string fcm = SendToDB.Instance.fcmToken;

                if (String.IsNullOrEmpty(fcm) && PlayerPrefs.HasKey("fcmToken"))
                {
                    fcm= PlayerPrefs.GetString("fcmToken");
                }

                AWSManager.Instance.DeleteFcmFromDynamoDb(AccessToken.CurrentAccessToken.UserId, fcm,(success)=>
				{
                    if (success)
                    {
                        LogoutProcess(_onSuccess);
                    }
                    else
                    {
                        StartScreenUIManager.Instance.EnableLoadingScreen(false);
                    }
				});

            }
            else
			{
                LogoutProcess(_onSuccess);
			}
        }

        /*For some reason, while checking logout it gets confused, that it haven't logged out and still logged in. Hence added a few seconds of delay.*/
        void LogoutProcess(Action onsuccess = null)
        {
            // Adding to the delegate makes the caller's callback run first and the local cleanup
            // second. A null callback leaves only the cleanup.
            FB.LogOut();
            onsuccess += ActionOnLogoutSuccess;
            Timing.RunCoroutine(CheckForSuccessfulLogout(onsuccess));
        }
        /// <summary>
        /// Deletes the stored keys so the next login behaves like a first one: the name is written
        /// again, the user data resent, and the friend sync allowed. It also clears the shared
        /// profile and game data.
        /// </summary>
        void ActionOnLogoutSuccess()
        {
            PlayerPrefs.DeleteKey("isFBLogin");
            PlayerPrefs.DeleteKey("fcmToken");
            PlayerPrefs.DeleteKey("lastSyncTime");
            PlayerPrefs.DeleteKey("fbFriendSyncTime");
            PlayerPrefs.DeleteKey("fbNameSet");
            PlayerPrefs.DeleteKey("isSetUserData");
            com.clans.server.ClanManager.Instance.MyClanId = null;
            UserProfileInfo.ResetData();
            DebugHelper.Log(PlayerPrefs.HasKey("isFBLogin"));
            AWSManager.Instance.PlayerLoggedOut();
            DataManager.Instance.ClearGameData();
            MainMenuManager.Instance.ManageOnlineMultiplayerButton();
        }

       
        /// <summary>
        /// Polls the login state once a second. If the session is still active after logoutTimeout
        /// checks, it hides the loading screen and returns without running the callbacks, so no
        /// local data is cleared. A logoutTimeout of 0 or less gives up after the first one-second
        /// wait.
        /// </summary>
        IEnumerator<float> CheckForSuccessfulLogout(Action onsuccess = null)
        {
            int count = 0;
            while (FB.IsLoggedIn)
            {
                yield return Timing.WaitForSeconds(1);
                count++;
                if (count >= logoutTimeout)
                {
                    StartScreenUIManager.Instance.EnableLoadingScreen(false);
                    yield break;
                }
            }
            if (onsuccess != null)
            {
                DebugHelper.Log("Logout no success call thayo");
                onsuccess();
            }
            StartScreenUIManager.Instance.EnableLoadingScreen(false);
        }

        #region data

        /// <summary>
        /// Holds one leaderboard row as built by HandleScoresData.
        /// </summary>
        public struct UserScoreInfo : IComparable<UserScoreInfo>
        {
            public string userName;
            public string id;
            public int score;

            /// <summary>
            /// Compares other's score against this one, reversing the usual order so a sort puts
            /// higher scores first. With this.score 3 and other.score 7 it returns 1, placing this
            /// row after the other.
            /// </summary>
            public int CompareTo(UserScoreInfo other)
            {
                return other.score.CompareTo(score);
            }
        }
        #endregion
    }

    /// <summary>
    /// Static profile state shared across the game: filled by GetPlayerInfoCallback and cleared on
    /// logout.
    /// </summary>
    public static class UserProfileInfo
    {
        public static string UID;
        public static string _userName;
        public static Texture ProfilePicture;
        static Texture _guestPicture;

        public static string UserName
        {
            get { return _userName; }
            set { _userName = value;}
        }

        /// <summary>
        /// The texture is loaded from Resources on the first read and cached; a value that is set
        /// replaces the cached one.
        /// </summary>
        public static Texture GuestPicture
        {
            get
            {
                if (_guestPicture == null)
                {
                    _guestPicture = Resources.Load<Texture>("GPP");
                }
                return _guestPicture;
            }
            set { _guestPicture = value;  }
        }

        /// <summary>
        /// The guest picture is not cleared here, so the cached texture survives logout.
        /// </summary>
        public static void ResetData()
        {
            UID = null;
            UserName = null;
            ProfilePicture = null;
        }
    }
}
