/*
 * Collects the Facebook ids of up to ten cached friends with the highest priority, then records
 * online-status replies for those ids. SetFriendIdInList must run first: it reads the on-disk
 * friend cache through FBFriendsData, sorts it by FPriority and fills OnlineStatusFriendsIdList.
 * SetOnlineStatus is then fed replies one at a time. A reply is kept only when its handshake
 * matches handshakenumber and its uid is in the list, and it is stored as a FriendOnlineStatus.
 * GetFriendOnlineStatus searches Photon's friend list by name, and ClearEverything empties both
 * lists before the next round.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace com.ixnenor.mazemilitia
{
    public class PreOnlineStatusHandler : MonoBehaviour
    {
        /// <summary>
        /// Ids build up across calls without duplicates until ClearEverything empties the list.
        /// </summary>
        public List<string> OnlineStatusFriendsIdList = new List<string>();
        public List<FriendOnlineStatus> OnlineStatusStorageList = new List<FriendOnlineStatus>();
        /// <summary>
        /// Turned into a string and compared with the handshake of each incoming reply, so replies
        /// carrying any other value are ignored.
        /// </summary>
        public int handshakenumber;

        public void SendRequest()
        {
            SetFriendIdInList();
        }

        public void SetFriendIdInList()
        {
            FBFriendsData fbFriend = null;
            if (FBFriendsData.IsFileExists())
            {
                fbFriend = FBFriendsData.Load();
            }
            else
            {
                // With no cache file, nothing is added and the id list keeps whatever it held
                // before.
                return;
            }
            // Sorting in descending order puts the highest FPriority first, so the loop below
            // takes the top entries. For example, with 15 cached friends only the 10
            // highest-priority ids are added.
            fbFriend.Friends = fbFriend.Friends.OrderByDescending(a => a.FPriority).ToArray();

            int length = 0;
            if (fbFriend.Friends.Length > 10)
            {
                length = 10;
            }
            else
            {
                length = fbFriend.Friends.Length;
            }

            for (int i = 0; i < length; i++)
            {
                if (!OnlineStatusFriendsIdList.Contains(fbFriend.Friends[i].FId))
                {
                    OnlineStatusFriendsIdList.Add(fbFriend.Friends[i].FId);
                }

            }
        }

		public void SetOnlineStatus(string uid,string handshake,string roomName = null,string mazeName = null,string playerCounter = null)
		{
			DebugHelper.Log("Get online Status response from pre : "+uid);
			string handshake1 = handshakenumber.ToString();
			DebugHelper.Log("Current Handshake : "+handshakenumber+" Incoming HandShake : "+handshake);
			// This is a string comparison: a handshakenumber of 7 matches only the exact text "7".
			if(handshake1 == handshake)
			{
				DebugHelper.Log("Handshake match in pre...with total listed player count : "+OnlineStatusFriendsIdList.Count);
				for(int i = 0 ; i < OnlineStatusFriendsIdList.Count; i++)
				{
					if(OnlineStatusFriendsIdList[i]==uid)
					{
                        FriendOnlineStatus status = new FriendOnlineStatus();
                        status.uid = uid;
                        // The room details are copied only when all three are present. Otherwise
                        // the stored status carries just the uid, with roomName, mazeName and
                        // playerCounter left null.
                        if (!string.IsNullOrEmpty(roomName) &&
						    !string.IsNullOrEmpty(mazeName) &&
						    !string.IsNullOrEmpty(playerCounter))
						{
							status.roomName = roomName;
							status.mazeName = mazeName;
							status.playerCounter = playerCounter;
						}

                        if (!OnlineStatusStorageList.Any(s => s.uid == status.uid)) // Store on List..
                        {
							DebugHelper.Log("Store Player status With Id  : " + uid);
                            OnlineStatusStorageList.Add(status);
                        }
                    }
				}
			}
		}

        /// <summary>
        /// Does a linear search of PhotonNetwork.Friends by Name and returns null when no entry
        /// matches fid.
        /// </summary>
        public FriendInfo GetFriendOnlineStatus(string fid)
        {
            for (int i = 0; i < PhotonNetwork.Friends.Count; i++)
            {

                if (fid == PhotonNetwork.Friends[i].Name)
                {

                    return PhotonNetwork.Friends[i];
                }
            }
            return null;
        }

        public void ClearEverything()
        {
            DebugHelper.Log("Clear Everything...in pre...");
            OnlineStatusStorageList.Clear();
            OnlineStatusFriendsIdList.Clear();
        }

    }

    /// <summary>
    /// Holds one reply from SetOnlineStatus. The three room fields are either all set or all null.
    /// </summary>
    public class FriendOnlineStatus
    {
        public string uid;
        public string roomName;
        public string mazeName;
        public string playerCounter;


    }
}
