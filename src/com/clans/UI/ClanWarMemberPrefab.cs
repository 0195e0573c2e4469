/*
 * Displays one member row in the clan war roster. MyClanWarPanel fills the string fields and then
 * calls SetUserData to show them. The kick handler sends the kick to ClanManager and then tells
 * the war panel to drop the member locally.
 */
using UnityEngine;
using UnityEngine.UI;
using com.clans.server;
using UnityEngine.SceneManagement;
using com.clans.managers;
using ixnenor.mazemilitia.entity;
using com.ixnenor.mazemilitia;

namespace com.clans.UI
{
    public class ClanWarMemberPrefab : MonoBehaviour
    {
        [Header("UI")]
        public Text clanmemberRankText;
        public Text clanmemberNameText;
        public Text clanmemberKillsText;
        public Text clanmemberdeathText;
        public Text clanmemberRoundWonText;

        public Image OnlineStatusImage;
        public Button KickButton;

        [Space(25)]
        [Header("Clan Member Details")]
        public string memberClanid;
        public string memberid;
        public string memberName;
        public string memberRank;
        public string memberKills;
        public string memberDeath;
        public string memberRoundWon;
        public string memberPictureNumber;
        public string memberDisplayName;

        /// <summary>
        /// Copies the stored strings into the labels as they are. The fields must be set before
        /// this call, because nothing is formatted here. Kills, deaths and rounds arrive as the raw
        /// strings from the server reply.
        /// </summary>
        public void SetUserData()
        {
            clanmemberRankText.text = memberRank;
            clanmemberNameText.text = memberName;
            clanmemberKillsText.text = memberKills;
            clanmemberdeathText.text = memberDeath;
            clanmemberRoundWonText.text = memberRoundWon;
        }

        /// <summary>
        /// Does nothing unless both the clan id and the member id are non-empty. MyClanWarPanel
        /// fills memberClanid with the current clan's id.
        /// </summary>
        public void OnKickButtonClicked()
        {
            if (!string.IsNullOrEmpty(memberClanid))
            {
                if (!string.IsNullOrEmpty(memberid))
                {
                    ClanManager.Instance.KickorLeave(memberid, memberClanid);
                    // Runs after the server kick request. KickPlayer also resets the whole member
                    // list, so this row and every other row are destroyed.
                    UIManager.Instance.clanPanel.myClanWarPanel.KickPlayer(memberid);
                }
            }
        }
    }
}
