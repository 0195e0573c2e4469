/*
 * Creates a clan after checking the player's cash. The clan name comes from the input field and
 * pictureNumber holds the logo that CreateLogoPrefab last selected. Both are passed to
 * ClanManager.CreateClan.
 */
using UnityEngine;
using UnityEngine.UI;
using com.clans.server;
using com.ixnenor.mazemilitia;

namespace com.clans.UI
{
    public class CreateClanPanel : MonoBehaviour
    {
        [Header("Create Clan Panel Members")]
        public InputField clanName;
        /// <summary>
        /// Set by CreateLogoPrefab when a logo button is clicked. It keeps its previous value if no
        /// logo has been chosen.
        /// </summary>
        public int pictureNumber;

        public int createClanPrice;

        public void OnCreateClicked()
        {
            // The comparison is >=, so the exact price is enough. For example, 500 cash against a
            // price of 500 passes. Otherwise a popup is shown and nothing is sent.
            if(torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.Cash >= createClanPrice)
            {
                OnCreateButtonClicked();
            }
            else
            {
                torrelio.ui.mazemilitia.MainMenuManager.Instance.popupPanel1.SetAtlasPopupValue("Sorry, You Don't Have Enough Cash.", "Popup/MinCash", true, true, false, false, "OK");
                torrelio.ui.mazemilitia.MainMenuManager.Instance.popupPanel1.OpenPopup(false, true);
            }
        }

        public void OnCreateButtonClicked()
        {
            // Creation is only attempted when the player is not already in a clan. An empty name
            // or an empty UID is ignored silently.
            if (!ClanManager.Instance.isInClan())
            {
                if (!string.IsNullOrEmpty(clanName.text) && !string.IsNullOrEmpty(UserProfileInfo.UID))
                {
                    DebugHelper.Log("UID:" + UserProfileInfo.UID +
                        "  Name:" + clanName.text +
                        "  Picture Number:" + pictureNumber);
                    ClanManager.Instance.CreateClan(UserProfileInfo.UID, clanName.text, pictureNumber);
                }
                else
                {
                }
            }
            else
            {
            }
        }
    }
}
