/*
 * One member row in the top-clan detail view. TopClanDetailPanel sets the public strings, then
 * SetMemberData copies name, rank, kills, deaths and round wins into the Text fields. The clan ID,
 * UID and display name are kept on the component but not shown.
 */
using UnityEngine;
using UnityEngine.UI;
namespace com.clans.UI
{
    public class TopClanDetailMemberPrefab : MonoBehaviour
    {
        [Header("Member Prefab UI")]
        public Text memberRankText;
        public Text memberNameText;
        public Text memberKillsText;
        public Text memberDeathText;
        public Text memberRoundWinText;
        [Header("Member Details")]
        [Space(15f)]
        public string memberClanID;
        public string memberUID;
        public string memberName;
        public string memberRank;
        public string memberKills;
        public string memberDeath;
        public string memberRoundWin;
        public string memberDisplayname;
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
