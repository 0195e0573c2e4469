/*
 * Toggles clan quick join. The state is kept only in the button's label text: "Quick Join" starts
 * matching through ClanManager and "Stop Join" stops it.
 */
using UnityEngine;
using UnityEngine.UI;
using com.clans.server;
using ixnenor.mazemilitia;
using com.ixnenor.mazemilitia;

namespace com.clans.UI
{
    public class JoinClanPanel : MonoBehaviour
    {
        [Header("Join Clan UI")]
        public Button quickJoinButton;

        public void OnQuickJoinButtonClicked()
        {
            if (!string.IsNullOrEmpty(UserProfileInfo.UID))
            {
                // The label is read from the first child's Text. Any text other than the two exact
                // strings makes the click do nothing. Nothing happens without a UID.
                if (quickJoinButton.gameObject.transform.GetChild(0).GetComponent<Text>().text == "Quick Join")
                {
                    SetQuickJoinButtonText("Stop Join");
                    ClanManager.Instance.QuickJoin(UserProfileInfo.UID);
                }
                else if (quickJoinButton.gameObject.transform.GetChild(0).GetComponent<Text>().text == "Stop Join")
                {
                    SetQuickJoinButtonText("Quick Join");
                    ClanManager.Instance.StopQuickJoin(UserProfileInfo.UID);
                }
            }
        }

        /// <summary>
        /// Assumes the button's first child carries the Text component.
        /// </summary>
        public void SetQuickJoinButtonText(string name)
        {
            quickJoinButton.gameObject.transform.GetChild(0).GetComponent<Text>().text = name;
        }
    }
}
