/*
 * Fills a scroll list with Facebook invitable friends read from a saved file. The player can
 * search by name prefix, toggle friends, and send invites that pay cash or gold per success. Two
 * sets of rows exist: listOfFriens for the full list, and searchFriendList with searchFriendID for
 * search results. Each row is a FreeFriendInvite whose picture starts as the guest picture and is
 * replaced when its web download returns.
 */
using UnityEngine;
using UnityEngine.UI;
using com.ixnenor.mazemilitia;
using System;
using System.Collections.Generic;

namespace torrelio.ui.mazemilitia
{
    public class InviteFriendGunSelect : MonoBehaviour
    {
        public GameObject InitObject;
        public Transform content;
        public InputField SerachBar;
        public Text cashGoldText;
        public bool isCashGold;

        string input;
        public Button ClearSearch;
        /// <summary>
        /// Rows of the unfiltered list, destroyed on disable and before each non-empty search.
        /// </summary>
        List<GameObject> listOfFriens = new List<GameObject>();
        [HideInInspector]
        public List<string> fidlist = new List<string>();

        /// <summary>
        /// Rewards per successful invite; isCashGold picks which one is paid.
        /// </summary>
        public int getCashValue = 5;
        public int getGoldValue = 1;

        void OnEnable()
        {
            InviteFriend();
            ClearSearch.gameObject.SetActive(false);
        }

        void OnDisable()
        {
            clearAllFriendListObject();
            ClearSearchBar();
        }


        public void InviteFriend()
        {
            FBInvitableFriendsData FBInvitableFriends = null;
            // With no saved file, no rows are created and the list stays empty.
            if (FBInvitableFriendsData.isFileExists())
            {
                FBInvitableFriends = FBInvitableFriendsData.Load();
            }

            if (FBInvitableFriends != null)
            {
                SetFriendList(FBInvitableFriends.Friends);
            }
        }

        public void SetFriendList(Friend[] Friends)
        {
            for (int i = 0; i < Friends.Length; i++)
            {
                // Passing false for worldPositionStays keeps the prefab's local layout under the
                // content transform.
                GameObject obj = GameObject.Instantiate(InitObject, content.transform, false);
                listOfFriens.Add(obj);
                SetFriendDetailsList(obj, Friends, i);
            }
        }

        /// <summary>
        /// Search result rows; searchFriendID stops the same friend id from getting two rows.
        /// </summary>
        List<GameObject> searchFriendList = new List<GameObject>();
        List<string> searchFriendID = new List<string>();

        void ProcessFriendList(Friend[] Friends)
        {
            for (int i = 0; i < Friends.Length; i++)
            {
                // Case-insensitive prefix match: input "jo" matches "John" and "Joan" but not
                // "Ajo".
                if (Friends[i].FName.StartsWith(input, StringComparison.OrdinalIgnoreCase))
                {
                    if (!searchFriendID.Contains(Friends[i].FId))
                    {
                        searchFriendID.Add(Friends[i].FId);
                        GameObject obj = GameObject.Instantiate(InitObject, content.transform, false);
                        searchFriendList.Add(obj);
                        obj.transform.SetParent(content.transform, false);
                        SetFriendDetailsList(obj, Friends, i);
                    }
                }
            }
        }

        void SetFriendDetailsList(GameObject obj, Friend[] Friends, int i)
        {
            FreeFriendInvite freeFrndInvite = obj.GetComponent<FreeFriendInvite>();

            if (freeFrndInvite.profilePicture != null)
            {
                // The guest picture fills the row until the download finishes.
                freeFrndInvite.profilePicture.texture = UserProfileInfo.GuestPicture;
            }

            freeFrndInvite.friendName.text = Friends[i].FName;
            freeFrndInvite.fid = Friends[i].FId;
            freeFrndInvite.ImageEnableManage(isCashGold , !isCashGold);

            // The download can finish after the row is destroyed. Unity's overloaded null check on
            // destroyed components makes these guards skip such rows.
            FBProfilePicture.GetProfilePictureByWebUrl(Friends[i].FPicURL, (pic) =>
            {
                if (freeFrndInvite != null && freeFrndInvite.profilePicture != null)
                {
                    if (pic != null)
                    {
                        freeFrndInvite.profilePicture.texture = pic;
                    }
                    else
                    {
                        freeFrndInvite.profilePicture.texture = UserProfileInfo.GuestPicture;
                    }
                }
            });
        }

        void clearAllFriendListObject()
        {
            for (int i = 0; i < listOfFriens.Count; i++)
            {
                // Destroy takes effect at the end of the frame, and Clear drops the references
                // now.
                GameObject.Destroy(listOfFriens[i].gameObject);
            }
            listOfFriens.Clear();
        }

        public void OnClearSearchBarButtonClicked()
        {
            if (SerachBar != null)
            {
                // Empties the field, then reruns OnSearch, which with empty input restores the
                // full list.
                SerachBar.text = null;
                ClearSearch.gameObject.SetActive(false);
            }
            OnSearch();
        }

        public void OnSearch()
        {
            if (SerachBar != null)
            {
                // Without a search bar, input keeps the previous search text.
                input = SerachBar.text;
            }

            if (!string.IsNullOrEmpty(input))
            {
                if (ClearSearch != null)
                {
                    ClearSearch.gameObject.SetActive(true);
                }
                // Both row sets are removed so search results never mix with the full list.
                clearAllFriendListObject();
                ClearSearchBar();
                FBInvitableFriendsData BInvitableFriends = FBInvitableFriendsData.Load();
                if (BInvitableFriends != null)
                {
                    ProcessFriendList(BInvitableFriends.Friends);
                }
            }
            else
            {
                // Empty input rebuilds the full list instead of filtering.
                SearchInputFieldCleared();
            }
        }

        void SearchInputFieldCleared()
        {
            if (ClearSearch != null)
            {
                ClearSearch.gameObject.SetActive(false);
            }
            ClearSearchBar();
            // Rebuilds the full list from the saved file.
            InviteFriend();
        }

        private void ClearSearchBar()
        {
            for (int i = 0; i < searchFriendList.Count; i++)
            {
                GameObject.Destroy(searchFriendList[i].gameObject);
            }
            searchFriendList.Clear();
            searchFriendID.Clear();
        }

        public void OnInviteAllButtonClicked()
        {
            // Each row's toggle is flipped rather than set, so "invite all" inverts the selection:
            // two selected rows and one unselected end as two unselected and one selected.
            FreeFriendInvite[] ffi = content.transform.GetComponentsInChildren<FreeFriendInvite>();
            List<FreeFriendInvite> invite = new List<FreeFriendInvite>();
            for (int i = 0; i < ffi.Length; i++)
            {
                invite.Add(ffi[i]);
            }
            for (int i = 0; i < invite.Count; i++)
            {
                invite[i].toggle.isOn = !invite[i].toggle.isOn;
                invite[i].OnToggleChanged();
            }
            invite.Clear();
            ffi = null;
        }

        public void OnSendButtonClicked()
        {
            // Does nothing until at least one friend id is in fidlist.
            if (fidlist.Count > 0)
            {
                SendToDB.Instance.FBplayerList = fidlist;
                // Example: 3 successful requests with isCashGold true add 3 × 5 = 15 cash; with
                // false they add 3 × 1 = 3 gold.
                FBRequest.RequestFriendForInvite(noOfSuccess => {
                    DebugHelper.Log("Successful request count : " + noOfSuccess);

                    if(isCashGold)
                        DataManager.Instance.Gamedata.Cash += noOfSuccess * getCashValue;
                    else
                        DataManager.Instance.Gamedata.Gold += noOfSuccess * getGoldValue;

                    gameObject.SetActive(false);
                });
            }
        }

        public void OnClaimFreeCashandGold()
        {
            // Unlike InAppPurchaseUI, this grants fixed amounts and saves as soon as the video
            // callback runs, without waiting for OK.
            Ixnenor.MazeMilitia.Gameplaycode.HeyzapAdManager.Instance.ViewRewardBasedVideo(() => {
                MainMenuManager.Instance.popupPanel1.SetAtlasPopupValue("You got 20 cash and 5 gold.", "Popup/CashGold", true, true, false, true, "OK");
                MainMenuManager.Instance.popupPanel1.OpenPopup(false, true);
                DataManager.Instance.Gamedata.Cash += 300;
                DataManager.Instance.Gamedata.Gold += 20;
                DataManager.Instance.SaveGameData(false);
            },null);
        }
    }
}
