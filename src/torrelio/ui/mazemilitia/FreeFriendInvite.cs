/*
 * Drives one row of a friend invite list: it shows which reward icon applies and keeps the row's
 * friend id in the shared selection list in step with its toggle.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

namespace torrelio.ui.mazemilitia
{
    public class FreeFriendInvite : MonoBehaviour
    {
        public Text friendName;
        public Toggle toggle;
        public Image Gold, Cash;
        public Text youGetValue;
        [HideInInspector]
        public string fid;
        public RawImage profilePicture;

        public void ImageEnableManage(bool cash,bool gold)
        {
            Gold.gameObject.SetActive(gold);
            Cash.gameObject.SetActive(cash);
            // Only cash shows 5; gold-only or neither shows 1.
            if (cash)
            {
                youGetValue.text = "5";
            }
            else
            {
                youGetValue.text = "1";
            }
        }

        /// <summary>
        /// Checks membership before adding or removing, so this row never adds its id twice however
        /// often the toggle fires.
        /// </summary>
        public void OnToggleChanged()
        {
            if (toggle.isOn)
            {
                if(!MainMenuManager.Instance.invitFriendGunSelect.fidlist.Contains(fid))
                    MainMenuManager.Instance.invitFriendGunSelect.fidlist.Add(fid);

            }
            else
            {
                if (MainMenuManager.Instance.invitFriendGunSelect.fidlist.Contains(fid))
                    MainMenuManager.Instance.invitFriendGunSelect.fidlist.Remove(fid);
            }
        }
    }
}
