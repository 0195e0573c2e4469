/*
 * Shows a friends leaderboard with a few large rows for the leading places and smaller rows for
 * everyone else. On enable it loads the leaderboard atlas and collects the per-place sprites from
 * it. It then clears the old rows and asks MyFB for the scores, passing ShowLeaderboard as the
 * callback. ShowLeaderboard creates one row per new id, and LoadInfo fills each row and swaps in
 * the profile picture when it arrives. The local user's entry is also written into the fixed
 * yourRank row.
 */
using UnityEngine;
using com.ixnenor.mazemilitia;
using System.Collections.Generic;
using UnityEngine.UI;
namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class FBLeaderboard : MonoBehaviour
    {
        /// <summary>
        /// Number of leading places that get the large rows; it also sets how many rank and medal
        /// sprites are collected, so LoadInfo can index those lists for every index below it.
        /// </summary>
        public int topPlayer = 4;
       
        public RectTransform topFourContent;
        public RectTransform commonContent;
        public FBLeaderboardPlayer topFourPrefab;
        public FBLeaderboardPlayer commonPrefab;
        public Button permissionSeekerButton;
        public FBLeaderboardPlayer yourRank;
        /// <summary>
        /// Ids that already have a row since the last ClearList; an id that appears again in the
        /// friends list is skipped instead of getting a second row.
        /// </summary>
        public List<string> usersListed = new List<string>();
        Atlas leaderBoard;
        List<Sprite> top4BG = new List<Sprite>();
        List<Sprite> top4Rank = new List<Sprite>();

        void OnEnable()
        {
            leaderBoard = AtlasManager.Instance.LoadAtlasAtPath("GUI/LeaderBoard");
            top4BG.Clear();
            top4Rank.Clear();
            // Must follow the atlas load, because the sprites are looked up in it; the lists were
            // cleared just before, so enabling again does not append a second set.
            AddTop4SpriteInList();
            ClearList();
            MyFB.Instance.GetSocialLeaderboard(ShowLeaderboard);
            EnableJoinLeaderboardButton();
        }
        void OnDisable()
        {
            AtlasManager.Instance.RemoveAtlas("GUI/LeaderBoard");
        }

        void EnableJoinLeaderboardButton()
        {
            permissionSeekerButton.gameObject.SetActive(!MyFB.Instance.HavePublishPermission());
        }

        void LoadInfo(FBLeaderboardPlayer fbPlayer, MyFB.UserScoreInfo scoreInfo, int index, bool yourId = false)
        {
            // Only leaderboard rows in the leading places get the per-place background and medal;
            // the yourRank row keeps its own art even when the local user is in those places.
            if (index < topPlayer && yourId == false)
            {
                fbPlayer.GetComponent<Image>().sprite = top4BG[index];
                fbPlayer.transform.GetChild(1).GetComponent<Image>().sprite = top4Rank[index];
            }

            fbPlayer.profilePic.texture = UserProfileInfo.GuestPicture;
            fbPlayer.killsText.text = "Kills - " + scoreInfo.score;
            fbPlayer.playerNameText.text = scoreInfo.userName;
            // Index is zero-based, so index 0 shows "Rank - 1".
            fbPlayer.rankText.text = "Rank - " + (index + 1);
            fbPlayer.transform.localScale = Constants.vector3One;
            FBLeaderboardPlayer fbScoreInfo = fbPlayer;
            // The guest picture set above stays until the download ends; the callback checks the
            // row again because ClearList may have destroyed it in the meantime. Leading places
            // ask for a 128 by 128 picture and the rest for 64 by 64, including the yourRank row.
            FBProfilePicture.GetProfilePictureBySize(scoreInfo.id, (texture) =>
            {
                FBLeaderboardPlayer player = fbScoreInfo;
                if (player != null && player.profilePic != null)
                {
                    if (texture != null)
                    {
                        player.profilePic.texture = texture;
                    }
                    else
                    {
                        player.profilePic.texture = UserProfileInfo.GuestPicture;
                    }
                }
            }, index < topPlayer ? 128 : 64, index < topPlayer ? 128 : 64);
        }

        public void OnJoinLeaderboardButtonPressed()
        {
            MyFB.Instance.LoginWithPublishPermission(EnableJoinLeaderboardButton);
        }

        void ShowLeaderboard(List<MyFB.UserScoreInfo> friends)
        {
            FBLeaderboardPlayer fbPlayer = null;
            MyFB.UserScoreInfo yourScoreInfo = new MyFB.UserScoreInfo();
            int yourId = -1;
            for (int i = 0; i < friends.Count; ++i)
            {
                if (!usersListed.Contains(friends[i].id))
                {
                    usersListed.Add(friends[i].id);
                    if (MyFB.Instance.IsMyId(friends[i].id))
                    {
                        yourScoreInfo = friends[i];
                        yourId = i;
                    }
                    // Placement goes by list position: positions below topPlayer go to the top
                    // container; later positions go to the common container unless the id is the
                    // local user's, whose place then appears only in the yourRank row.
                    if (i < topPlayer)
                    {
                        fbPlayer = Instantiate(topFourPrefab.gameObject, topFourContent).GetComponent<FBLeaderboardPlayer>();
                    }
                    else if (MyFB.Instance.IsMyId(friends[i].id) == false)
                    {
                        fbPlayer = Instantiate(commonPrefab.gameObject, commonContent).GetComponent<FBLeaderboardPlayer>();
                    }
                    if (i < topPlayer || MyFB.Instance.IsMyId(friends[i].id) == false)
                        LoadInfo(fbPlayer, friends[i], i);
                }
                if(yourId != -1)
                {
                    fbPlayer = yourRank;
                    LoadInfo(fbPlayer, yourScoreInfo, yourId, true);
                }
            }
        }

        void ClearList()
        {
            usersListed.Clear();
            // Destroy takes effect at the end of the frame, so childCount stays fixed while the
            // loop walks the children.
            for (int i = 0; i < commonContent.childCount; ++i)
                Destroy(commonContent.GetChild(i).gameObject);

            for (int i = 0; i < topFourContent.childCount; ++i)
                Destroy(topFourContent.GetChild(i).gameObject);
        }

        public void AddTop4SpriteInList()
        {
            for (int i = 0; i < topPlayer; ++i)
            {
                // Sprite names are one-based: with topPlayer 4, the lists hold Rank1 to Rank4 and
                // Medal1 to Medal4.
                top4BG.Add(leaderBoard.GetSpriteImageRegistrationNotRequired("Rank" + (i + 1)));
                top4Rank.Add(leaderBoard.GetSpriteImageRegistrationNotRequired("Medal" + (i + 1)));
            }
        }
    }

    public class FBLeaderboardPlayer : MonoBehaviour
    {
        public RawImage profilePic;
        public Text playerNameText;
        public Text rankText;
        public Text killsText;
    }
}
