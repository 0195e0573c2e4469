/*
 * Root clan window that sets which sub-panels are visible. Enabling it shows the header and the
 * top-clan list and hides the join, my-clan, create and clan-war panels. ChangeClanPanels then
 * toggles those four panels directly.
 */
using com.clans.support;
using Facebook.Unity;
using torrelio.ui.mazemilitia;
using UnityEngine;
namespace com.clans.UI
{
    public class ClanPanel : MonoBehaviour
    {
        [Header("Clan Panels")]
        public HeaderButtonPanel headerButtonPanel;
        public TopClanPanel topClanPanel;
        public JoinClanPanel joinClanPanel;
        public MyClanPanel myClanPanel;
        public CreateClanPanel createClanPanel;
        public MyClanWarPanel myClanWarPanel; 
        private void OnEnable()
        {
            headerButtonPanel.gameObject.SetActive(true);
            topClanPanel.gameObject.SetActive(true);
            joinClanPanel.gameObject.SetActive(false);
            myClanPanel.gameObject.SetActive(false);
            createClanPanel.gameObject.SetActive(false);
            myClanWarPanel.gameObject.SetActive(false);
        }
        /// <summary>
        /// Each flag sets its own panel, so any combination can be shown at once. The header and
        /// top-clan panels keep their current state.
        /// </summary>
        public void ChangeClanPanels(bool join,bool myclan,bool create,bool clanwar)
        {
            joinClanPanel.gameObject.SetActive(join);
            myClanPanel.gameObject.SetActive(myclan);
            createClanPanel.gameObject.SetActive(create);
            myClanWarPanel.gameObject.SetActive(clanwar);
        }
        /// <summary>
        /// Hiding the root lets OnEnable restore the default layout the next time it is shown.
        /// </summary>
        public void OnPressedCloseClanPanelButton()
        {
            this.gameObject.SetActive(false);
        }
    }
}
