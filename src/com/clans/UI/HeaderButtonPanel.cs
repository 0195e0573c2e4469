/*
 * Drives the clan screen's tab bar. Membership decides which buttons are visible. Each tab handler
 * shows exactly one of the five clan sub-panels through UIManager and hides the other four. It
 * also sets which header buttons can be clicked. Visibility and interactivity are set separately,
 * so a hidden button can still be marked interactable.
 */
using UnityEngine;
using UnityEngine.UI;

namespace com.clans.UI
{
    public class HeaderButtonPanel : MonoBehaviour
    {
        public Button topClanButton;
        public Button joinClanButton;
        public Button myClanButton;
        public Button createClanButton;
        public Button clanwarInviteButton;

        /// <summary>
        /// Each time the bar is enabled, button visibility is recomputed first and the top-clan tab
        /// is then opened as the default.
        /// </summary>
        void OnEnable()
        {
            CheckForClanJoin();
            OnTopClanButtonClicked();
        }

        /// <summary>
        /// A member sees My Clan and the clan war button. A non-member sees Join and Create
        /// instead. The top-clan button stays visible in both cases.
        /// </summary>
        public void CheckForClanJoin()
        {
            if (server.ClanManager.Instance.isInClan())
            {
                createClanButton.gameObject.SetActive(false);
                joinClanButton.gameObject.SetActive(false);
                myClanButton.gameObject.SetActive(true);
                clanwarInviteButton.gameObject.SetActive(true);
            }
            else
            {
                joinClanButton.gameObject.SetActive(true);
                myClanButton.gameObject.SetActive(false);
                createClanButton.gameObject.SetActive(true);
                clanwarInviteButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The arguments are in the order top, join, my clan, create, clan war, and each maps to
        /// one button's interactable flag.
        /// </summary>
        void SetInteractivity(bool topclan, bool joinclan, bool myclan, bool createclan, bool clanswar)
        {
            topClanButton.interactable = topclan;
            joinClanButton.interactable = joinclan;
            myClanButton.interactable = myclan;
            createClanButton.interactable = createclan;
            clanwarInviteButton.interactable = clanswar;
        }

        /// <summary>
        /// Only the top-clan button is locked, because it is the current tab.
        /// </summary>
        public void OnTopClanButtonClicked()
        {
            SetInteractivity(false, true, true, true, true);
            UIManager.Instance.clanPanel.topClanPanel.gameObject.SetActive(true);
            UIManager.Instance.clanPanel.joinClanPanel.gameObject.SetActive(false);
            UIManager.Instance.clanPanel.createClanPanel.gameObject.SetActive(false);
            UIManager.Instance.clanPanel.myClanPanel.gameObject.SetActive(false);
            UIManager.Instance.clanPanel.myClanWarPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Locks both the Join and My Clan buttons. Only one of them is visible at a time,
        /// depending on membership.
        /// </summary>
        public void OnJoinClanButtonClicked()
        {
            SetInteractivity(true, false, false, true, true);
            UIManager.Instance.clanPanel.topClanPanel.gameObject.SetActive(false);
            UIManager.Instance.clanPanel.joinClanPanel.gameObject.SetActive(true);
            UIManager.Instance.clanPanel.createClanPanel.gameObject.SetActive(false);
            UIManager.Instance.clanPanel.myClanPanel.gameObject.SetActive(false);
            UIManager.Instance.clanPanel.myClanWarPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Locks both Create and the clan war button, and their panels share the same header slot
        /// pattern.
        /// </summary>
        public void OnCreateClanButtonClicked()
        {
            SetInteractivity(true, true, true, false, false);
            UIManager.Instance.clanPanel.topClanPanel.gameObject.SetActive(false);
            UIManager.Instance.clanPanel.joinClanPanel.gameObject.SetActive(false);
            UIManager.Instance.clanPanel.createClanPanel.gameObject.SetActive(true);
            UIManager.Instance.clanPanel.myClanPanel.gameObject.SetActive(false);
            UIManager.Instance.clanPanel.myClanWarPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Uses the same lock pattern as the join tab.
        /// </summary>
        public void OnMyClanButtonClicked()
        {
            SetInteractivity(true, false, false, true, true);
            UIManager.Instance.clanPanel.topClanPanel.gameObject.SetActive(false);
            UIManager.Instance.clanPanel.joinClanPanel.gameObject.SetActive(false);
            UIManager.Instance.clanPanel.createClanPanel.gameObject.SetActive(false);
            UIManager.Instance.clanPanel.myClanPanel.gameObject.SetActive(true);
            UIManager.Instance.clanPanel.myClanWarPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Uses the same lock pattern as the create tab.
        /// </summary>
        public void OnClanWarInviteButtonClicked()
        {
            SetInteractivity(true, true, true, false, false);
            UIManager.Instance.clanPanel.topClanPanel.gameObject.SetActive(false);
            UIManager.Instance.clanPanel.joinClanPanel.gameObject.SetActive(false);
            UIManager.Instance.clanPanel.createClanPanel.gameObject.SetActive(false);
            UIManager.Instance.clanPanel.myClanPanel.gameObject.SetActive(false);
            UIManager.Instance.clanPanel.myClanWarPanel.gameObject.SetActive(true);
        }
    }
}
