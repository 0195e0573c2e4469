/*
 * One row of the player's clan member list. MyClanMemberPanel fills the public strings, then calls
 * SetMemberData, which copies name, rank, kills, deaths and round wins into the Text fields. The
 * clan ID, UID, picture number and display name are stored on the component but not displayed.
 */
using UnityEngine;
using UnityEngine.UI;
namespace com.clans.UI
{
    public class MyClanMemberPrefab : MonoBehaviour
    {
        [Header("Member Prefab UI")]
        public Text memberRankText;
        public Text memberNameText;
        public Text memberKillsText;
        public Text memberDeathText;
        public Text memberRoundWinText;
        [Space(15f)]
        [Header("Member Details")]
        public string memberClanID;
        public string memberUID;
        public string memberName;
        public string memberRank;
        public string memberKills;
        public string memberDeath;
        public string memberRoundWin;
        public string memberPictureNumber;
        public string memberDisplayName;
        public void SetMemberData()
        {
            memberNameText.text = memberName;
            memberRankText.text = memberRank;
            memberKillsText.text = memberKills;
            memberDeathText.text = memberDeath;
            memberRoundWinText.text = memberRoundWin;
        }
    }
}
