/*
 * Builds the scrolling list of friend entries used to invite friends to an online match or to join
 * them. On enable it shows the chosen mode and map. SetFriendList then loads the saved friend
 * files, playing friends first and invitable ones second, and instantiates one prefab per friend,
 * picked by whether the join panel is active. SetFriendData fills each entry, reading Photon
 * status for playing friends. Search rebuilds the list from names that start with the typed text.
 * Send raises the saved priority of the selected ids and passes them to SendToDB. Entries live in
 * CustomFriendList or searchFriendList and are destroyed by OnDisableEventFired or ClearSearchBar.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using torrelio.ui.mazemilitia;
using System.Linq;
using com.ixnenor.mazemilitia;
using Ixnenor.MazeMilitia.Gameplaycode;

namespace com.ixnenor.mazemilitia
{
public class OnlineInviteFriendPanel : MonoBehaviour
{
    public enum FriendType
    {
        Playing,
        Invitable
    }

    [Header("References")]
    public Image selectedMode;
    public Text selectedModeName;
    public Image selectedMap;
    public Text selectedMapName;
    public Text regionText;
    [Header("Arrays")]
    public List<string> CurrentSelectedFCMFriend = new List<string>();
    /// <summary>
    /// Ids of playing friends that had a Photon status when SetFriendData ran.
    /// SendOnlineStatusRequest hands them on and then empties the list.
    /// </summary>
    public List<string> OnlineUserStatusFriend = new List<string>();

    //Outlets

    public GameObject
   
    InvitableFriendPrefab,
    PlayWithFriend;

    public Transform content;
    public InputField SerachBar;
    public Button ClearSearch;
    /// <summary>
    /// Raised by one on each SetGameFriend call and wrapped from 101 back to 0, so it stays in
    /// 0..100. It is sent as text with each status request.
    /// </summary>
    public int handshakenumber;
    private int childNo;

    /// <summary>
    /// After SendOnlineStatusRequest it refers to the same list object as OnlineUserStatusFriend.
    /// </summary>
    List<string> RequestedPlayerList = new List<string>();

    List<GameObject> CustomFriendList = new List<GameObject>();
    public Dictionary<string, string> waitingFriends = new Dictionary<string, string>();
    /// <summary>
    /// In join mode, indices of content children that already hold an entry, so two friends never
    /// share a slot.
    /// </summary>
    List<int> allreadyHaveHost = new List<int> ();
    /// <summary>
    /// Rooms already shown in join mode, so only the first friend found in a given room gets an
    /// entry.
    /// </summary>
    List<string> roomNames = new List<string>();

    /// <summary>
    /// Prefab used for every entry, set by SetInitGameobject before any list is built.
    /// </summary>
    GameObject InitObject;

    private Atlas gameDataLoad;
    private Atlas commonUI;


    void OnEnable()
    {
        if (UIManager.Instance.online_JoinGamePanel.gameObject.activeInHierarchy)
        {
            Ixnenor.MazeMilitia.Gameplaycode.Analytics.LogScreenView("OnlineJoin");
        }
        if (selectedMode != null)
        {
            gameDataLoad = AtlasManager.Instance.LoadAtlasAtPath("GUI/MultiPlayer/PlayerList");
            commonUI = AtlasManager.Instance.LoadAtlasAtPath("GUI/MultiPlayer/CommonUI");
            string modeName = UIManager.Instance.online_ModeSelectPanel.CurrentGamemode;
            selectedModeName.text = string.Empty + modeName;
            commonUI.AssignSprite(selectedMode, modeName);
        }
        if (selectedMap != null)
        {
            string name = GameManager.Instance.Mazename;
            int index = name.IndexOf("Maze");
            // If "Maze" occurs anywhere in the name, the last four characters are cut and the rest
            // is upper-cased. For example, "ForestMaze" becomes "FOREST", which then serves as
            // both the label and the sprite key.
            name = index < 0 ? name.ToUpper() : name.Remove(name.Length - ("Maze").Length, ("Maze").Length).ToUpper();
            selectedMapName.text = string.Empty + name;

            gameDataLoad.AssignSprite(selectedMap, name);
        }
        if (ClearSearch != null)
        {
            ClearSearch.gameObject.SetActive(false);
        }
        // The order matters: SetFriendList fills OnlineUserStatusFriend, and only then does
        // SendOnlineStatusRequest send it.
        SetFriendList();
        SendOnlineStatusRequest();


        if (UIManager.Instance.online_JoinGamePanel.gameObject.activeInHierarchy)
        {
            backButtonProcess();
        }
        UIManager.Instance.online_playerListPanel.isInvitePanelEnable = true;
    }

    /// <summary>
    /// Releases the two atlases that OnEnable loads, under the same selectedMode guard. It then
    /// destroys the built entries, restores the back button and hides the panel.
    /// </summary>
    public void DisableInUi()
    {
        if (selectedMode != null)
        {
            AtlasManager.Instance.RemoveAtlas("GUI/MultiPlayer/PlayerList");
            AtlasManager.Instance.RemoveAtlas("GUI/MultiPlayer/CommonUI");
        }
        OnDisableEventFired();
        MainMenuManager.Instance.EnableBackButton(true);
        this.gameObject.SetActive(false);
    }

    private void backButtonProcess()
    {
        MainMenuManager.Instance.SetBackButtonPressEvent(() =>
        {
            DisableInUi();
            UIManager.Instance.online_CreateJoinPanel.EnableInUi();
        }, true);
    }

    /// <summary>
    /// Resets search text, entries and every tracking list, so the next OnEnable rebuilds from
    /// scratch.
    /// </summary>
    private void OnDisable()
    {
        MainMenuManager.Instance.checkPreOnlineStatus = false;
        UIManager.Instance.online_preStatusHandler.ClearEverything();
        if (SerachBar != null)
        {
            SerachBar.text = null;
        }
        OnDisableEventFired();
        OnlineUserStatusFriend.Clear();
        RequestedPlayerList.Clear();
        CurrentSelectedFCMFriend.Clear();
        CustomFriendList.Clear();
        allreadyHaveHost.Clear();
        roomNames.Clear();
    }

    void SetInitGameobject()
    {
        bool JoinObjectActive = UIManager.Instance.online_JoinGamePanel.gameObject.activeInHierarchy;
        if (JoinObjectActive)
        {
            InitObject = PlayWithFriend;
        }
        else
        {
            InitObject = InvitableFriendPrefab;
        }
    }

    /// <summary>
    /// SetInitGameobject must run first because both builders instantiate InitObject. Playing
    /// friends are added before invitable ones.
    /// </summary>
    void SetFriendList()
    {
        SetInitGameobject();
        SetGameFriend();
        SetInvitableFriend();
    }

    /// <summary>
    /// Copies id and name, and marks the entry as game-installed only for Playing. The guest
    /// picture is shown until the picture callback replaces it. Playing friends get a 16×16 graph
    /// picture, priority, ONLINE/OFFLINE from Photon and, when in a room, the room and its mode.
    /// Invitable friends get a web picture and "INVITE". StartSetData runs last, once every field
    /// is set.
    /// </summary>
    private void SetFriendData(InvitableFriendToggle f, Friend friend, FriendType friendType)
    {
        FriendInfo fInfo = null;
        f.fid = friend.FId;
        f.fname = friend.FName;
        f.isGameInstalled = (friendType == FriendType.Playing);

        if (f.profilePic != null)
        {
            f.profilePic.texture = UserProfileInfo.GuestPicture;
        }

        if (friendType == FriendType.Playing)
        {
            f.url = MyFB.Instance.GetPictureQuery(friend.FId,16,16);
            fInfo = GetFriendOnlineStatus(friend.FId);
            if(fInfo!=null){
                DebugHelper.Log("Status Not Null For : "+fInfo.Name);
            }
            f.fpriority = friend.FPriority;
            f.iWantToJoinMyFriend = UIManager.Instance.online_JoinGamePanel.gameObject.activeInHierarchy;

            //Find image for gamer
            FBProfilePicture.GetProfilePictureByGraphUrl(f.url, (pic) =>
            {
                // The callback can arrive after the entry was destroyed. Unity's null check on a
                // destroyed component stops the write in that case.
                if (f != null && f.profilePic != null)
                {
                    if (pic != null)
                    {
                        f.profilePic.texture = pic;
                    }
                    else
                    {
                        f.profilePic.texture = UserProfileInfo.GuestPicture;
                    }
                }
            });

            if (fInfo != null)
            {
                if (f.statusText != null)
                {
                    f.StatusString = fInfo.IsOnline ? "ONLINE" : "OFFLINE";
                }
                //If someone is in room
                if (fInfo.IsInRoom && !string.IsNullOrEmpty(fInfo.Room))
                {
                    DebugHelper.Log("Received room :" + fInfo.Room);
                    f.roomName = fInfo.Room;
                    f.gameType = NetworkManager.Instance.GetGameModeFromRoomName(fInfo.Room);
                }
                // Only friends Photon reported on are queued for the status request.
                OnlineUserStatusFriend.Add(f.fid);
            }
            else
            {
                if (f.statusText != null)
                {
                    f.StatusString = "OFFLINE";
                }
            }
        }
        else
        {
            f.url = friend.FPicURL;

            //Find image for friend
            FBProfilePicture.GetProfilePictureByWebUrl(f.url, (pic) =>
            {
                if (f != null && f.profilePic != null)
                {
                    if (pic != null)
                    {
                        f.profilePic.texture = pic;
                    }
                    else
                    {
                        f.profilePic.texture = UserProfileInfo.GuestPicture;
                    }
                }
            });

            if (f.statusText != null)
            {
                f.StatusString = "INVITE";
            }
        }
        f.StartSetData();
    }

    /// <summary>
    /// Linear scan of PhotonNetwork.Friends comparing each Name with fid. Returns null when the
    /// list is null or no name matches.
    /// </summary>
    public FriendInfo GetFriendOnlineStatus(string fid)
    {
        if (PhotonNetwork.Friends != null)
        {
            int length = PhotonNetwork.Friends.Count;
            for (int i = 0; i < length; i++)
            {
                if (fid == PhotonNetwork.Friends[i].Name)
                {
                    return PhotonNetwork.Friends[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Sorts by FPriority descending and looks only at the first ten. In join mode, skipped friends
    /// still use up those ten: with 15 friends and 2 skipped, 8 entries appear.
    /// </summary>
    public void SetFriendList(Friend[] Friends, FriendType friendType)
    {
        Friends = Friends.OrderByDescending(a => a.FPriority).ToArray();

        int length = 0;

        if (Friends.Length > 10)
        {
            length = 10;
        }
        else
        {
            length = Friends.Length;
        }

        for (int i = 0; i < length; i++)
        {
            FriendInfo fInfo = null;
            if (UIManager.Instance.online_JoinGamePanel.gameObject.activeInHierarchy)
            {
                fInfo = GetFriendOnlineStatus(Friends[i].FId);
                if (fInfo != null) {
                    DebugHelper.Log("id :" + fInfo.Name + "RoomName" + fInfo.Room + " : " + fInfo.IsInRoom);
                    // In join mode, friends whose room name contains this marker get no entry.
                    if(fInfo.Room.Contains("Pu_1")){
                        continue;
                    }
                }
            }

            GameObject friendButton;

            if (UIManager.Instance.online_JoinGamePanel.gameObject.activeInHierarchy)
            {
                if (fInfo != null && fInfo.IsInRoom && !string.IsNullOrEmpty(fInfo.Room)) {
                    if (roomNames.Contains (fInfo.Room)) {
                        continue;
                    }
                        roomNames.Add (fInfo.Room);
                }

                // Stops once every child slot is taken. Without this, the random retry loop below
                // would never end.
                if (allreadyHaveHost.Count >= content.childCount) {
                    break;
                }

                // The integer Random.Range excludes its max, so with 4 children the slot is 0 to
                // 3. Redraws repeat until an unused slot comes up.
                childNo = Random.Range (0, content.childCount);

                while (allreadyHaveHost.Contains (childNo)) {
                    childNo = Random.Range (0, content.childCount);
                }

                allreadyHaveHost.Add (childNo);

                friendButton = Instantiate(InitObject, content.GetChild(childNo), false);
                // Centres the entry inside its slot.
                friendButton.GetComponent<RectTransform>().anchoredPosition = Constants.vector3Zero;
            }
            else
            {
                friendButton = Instantiate(InitObject, content, false);
                friendButton.transform.SetParent(content, false);
            }

            // Tracked so OnDisableEventFired can destroy it later.
            CustomFriendList.Add(friendButton);

            InvitableFriendToggle f = friendButton.GetComponent<InvitableFriendToggle>();
            SetFriendData(f, Friends[i], friendType);
        }
    }

    /// <summary>
    /// Builds nothing when no saved friend file exists. The handshake number still advances.
    /// </summary>
    private void SetGameFriend()
    {
        handshakenumber++;
        if (handshakenumber > 100)
        {
            handshakenumber = 0;
        }

        FBFriendsData fData = null;
        if (FBFriendsData.IsFileExists())
        {
            fData = FBFriendsData.Load();
        }
        else
        {
            return;
        }

        SetFriendList(fData.Friends, FriendType.Playing);
    }

    private void SetInvitableFriend()
    {
        FBInvitableFriendsData ifData = null;
        if (FBInvitableFriendsData.isFileExists())
        {
            ifData = FBInvitableFriendsData.Load();
        }
        else
        {
            return;
        }
        SetFriendList(ifData.Friends, FriendType.Invitable);
    }

    /// <summary>
    /// Sends the ids collected during the build to SendToDB and asks for their status, tagged with
    /// the current handshakenumber. The local list is then emptied.
    /// </summary>
    void SendOnlineStatusRequest()
    {
        RequestedPlayerList = OnlineUserStatusFriend;
        SendToDB.Instance.OnlinePlayerList = OnlineUserStatusFriend;
        SendToDB.Instance.UserStatusRequest(handshakenumber.ToString());
        OnlineUserStatusFriend.Clear();
    }



    /// <summary>
    /// Destroys the entries that SetFriendList built and frees every slot and room for the next
    /// join-mode build. It also returns the content to its starting scroll position.
    /// </summary>
    void OnDisableEventFired()
    {
        for (int i = 0; i < CustomFriendList.Count; i++)
        {
            Destroy(CustomFriendList[i].gameObject);
        }
        CustomFriendList.Clear();
        allreadyHaveHost.Clear();
        roomNames.Clear();
        content.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    }

    /// <summary>
    /// Adds 1 to FPriority for each selected id in both saved files and saves both. It does nothing
    /// if either file is missing. An id listed twice gains 2. Raised entries sort higher in later
    /// builds.
    /// </summary>
    private void SetPlayerPriority()
    {
        FBFriendsData fData = null;
        if (FBFriendsData.IsFileExists())
        {
            fData = FBFriendsData.Load();
        }
        else
        {
            return;
        }

        FBInvitableFriendsData ifData = null;
        if (FBInvitableFriendsData.isFileExists())
        {
            ifData = FBInvitableFriendsData.Load();
        }
        else
        {
            return;
        }

        for (int i = 0; i < CurrentSelectedFCMFriend.Count; i++)
        {
            for (int j = 0; j < fData.Friends.Length; j++)
            {
                if (fData.Friends[j].FId == CurrentSelectedFCMFriend[i])
                {
                    fData.Friends[j].FPriority += 1;
                }
            }


            for (int j = 0; j < ifData.Friends.Length; j++)
            {
                if (ifData.Friends[j].FId == CurrentSelectedFCMFriend[i])
                {
                    ifData.Friends[j].FPriority += 1;
                }
            }

        }

        fData.Save(fData);
        ifData.Save(ifData);


    }

    /// <summary>
    /// Does nothing when offline. Otherwise it starts a friend fetch and waits for it to end.
    /// </summary>
    public void OnClickSyncFriendsList()
    {
        if (InternetConnectionChecker.IsDeviceConnectedToNetwork())
        {
            MyFB.Instance.GetFriends();
            MovementEffects.Timing.RunCoroutine(WaitForFriendDataSync());
        }
    }

    /// <summary>
    /// Polls gettingFriendsInfo each pass. Once it turns false, it hides the clear button and
    /// rebuilds the normal list from the refreshed data.
    /// </summary>
    System.Collections.Generic.IEnumerator<float> WaitForFriendDataSync()
    {
        while (MyFB.Instance.gettingFriendsInfo)
        {
            yield return 0f;
            yield return 0f;
        }
        if (ClearSearch != null)
        {
            ClearSearch.gameObject.SetActive(false);
        }
        SearchInputFieldCleared();
    }

    /// <summary>
    /// Empty text makes OnSearch fall through to SearchInputFieldCleared, which restores the normal
    /// list.
    /// </summary>
    public void OnClearSearchBarButtonClicked()
    {
        if (SerachBar != null)
        {
            SerachBar.text = null;
        }
        OnSearch();
    }

    /// <summary>
    /// Does nothing with no selection. Priority is saved before the ids go to SendToDB.
    /// </summary>
    public void OnSendButtonClicked()
    {
        if (CurrentSelectedFCMFriend.Count > 0)
        {
            SetPlayerPriority();
            SendToDB.Instance.GCMplayerList = CurrentSelectedFCMFriend;
            SendToDB.Instance.OnPlayerRequest();
            onSendButtonDisable();
        }
    }

    /// <summary>
    /// After the fade, an isInvitePanelEnable of true (set by OnEnable) reopens the player list
    /// panel. Otherwise the player list fades to full alpha before this panel hides, and the flag
    /// is cleared.
    /// </summary>
    public void onSendButtonDisable()
    {
        ScreenFader.Instance.StartFadeInOut(0.1f, 0.5f,
        null, () =>
        {
            if (UIManager.Instance.online_playerListPanel.isInvitePanelEnable)
            {
                UIManager.Instance.online_playerListPanel.OnEnableInUI();
                DisableInUi();
            }
            else
            {
                LeanTween.alpha(UIManager.Instance.online_playerListPanel.GetComponent<RectTransform>(), 1, 0.5f).setOnComplete(() =>
                    {
                        DisableInUi();
                    });
                UIManager.Instance.online_playerListPanel.isInvitePanelEnable = false;
            }
        });
    }

    public void OnCancelButtonClicked()
    {
        CurrentSelectedFCMFriend.Clear();
    }

    /// <summary>
    /// Flips each game-installed entry's toggle, so already-selected entries become unselected.
    /// OnToggleChanged is called directly after each change.
    /// </summary>
    public void OnInviteAllButtonClicked()
    {
        InvitableFriendToggle[] itoggles = content.transform.GetComponentsInChildren<InvitableFriendToggle>();
        List<InvitableFriendToggle> installedGamers = new List<InvitableFriendToggle>();
        for (int i = 0; i < itoggles.Length; i++)
        {
            if (itoggles[i].isGameInstalled)
            {
                installedGamers.Add(itoggles[i]);
            }
        }
        for (int j = 0; j < installedGamers.Count; j++)
        {
            installedGamers[j].toggle.isOn = !installedGamers[j].toggle.isOn;
            installedGamers[j].OnToggleChanged();
        }
        installedGamers.Clear();
        itoggles = null;
    }

    /// <summary>
    /// Entries built by search, kept apart from CustomFriendList so ClearSearchBar can remove them
    /// alone.
    /// </summary>
    List<GameObject> searchFriendList = new List<GameObject>();
    /// <summary>
    /// Ids already shown in the current search results.
    /// </summary>
    List<string> searchFriendID = new List<string>();
    private string input;
    #region Friend function work

    /// <summary>
    /// Matches names that start with input, ignoring case: "jo" matches "John" and "Joanna".
    /// searchFriendID keeps a friend found in both files from showing twice. Unlike SetFriendList,
    /// results are not sorted or capped at ten.
    /// </summary>
    void ProcessFriendList(Friend[] Friends, FriendType friendType)
    {
        for (int i = 0; i < Friends.Length; i++)
        {
            if (Friends[i].FName.StartsWith(input, System.StringComparison.OrdinalIgnoreCase))
            {
                if (!searchFriendID.Contains(Friends[i].FId))
                {
                    searchFriendID.Add(Friends[i].FId);

                    GameObject friendButton = Instantiate(InitObject, content, false);
                    searchFriendList.Add(friendButton);
                    friendButton.transform.SetParent(content, false);

                    InvitableFriendToggle f = friendButton.GetComponent<InvitableFriendToggle>();
                    SetFriendData(f, Friends[i], friendType);
                }
            }
        }
    }

    /// <summary>
    /// ClearSearchBar first drops earlier results. Both files are then searched.
    /// OnDisableEventFired finally destroys the regular entries, so only the matches remain.
    /// </summary>
    public void OnSearch()
    {
        if (SerachBar != null)
        {
            input = SerachBar.text;
        }

        if (!string.IsNullOrEmpty(input))
        {
            if (ClearSearch != null)
            {
                ClearSearch.gameObject.SetActive(true);
            }

            ClearSearchBar();

            FBFriendsData fData = FBFriendsData.Load();
            ProcessFriendList(fData.Friends, FriendType.Playing);

            FBInvitableFriendsData ifData = FBInvitableFriendsData.Load();
            ProcessFriendList(ifData.Friends, FriendType.Invitable);
            OnDisableEventFired();
        }
        else
        {
            SearchInputFieldCleared();
        }
    }

    /// <summary>
    /// Hides the clear button, removes search results and rebuilds the full list.
    /// </summary>
    private void SearchInputFieldCleared()
    {
        if (ClearSearch != null)
        {
            ClearSearch.gameObject.SetActive(false);
        }
        ClearSearchBar();
        SetFriendList();
    }

    /// <summary>
    /// Destroys search entries and forgets their ids. It also clears the regular entries through
    /// OnDisableEventFired.
    /// </summary>
    private void ClearSearchBar()
    {
        for (int i = 0; i < searchFriendList.Count; i++)
        {
            Destroy(searchFriendList[i].gameObject);
        }
        searchFriendList.Clear();
        searchFriendID.Clear();
        OnDisableEventFired();
    }

    #endregion
}
}
