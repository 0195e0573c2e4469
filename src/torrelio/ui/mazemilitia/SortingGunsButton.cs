/*
 * Moves the parents of unlocked gun buttons to the front of their container, so unlocked guns are
 * listed first. SortList rebuilds the unlocked set from the saved game data on each call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace torrelio.ui.mazemilitia
{
    public class SortingGunsButton : MonoBehaviour
    {
        public List<Button> gunButtons = new List<Button>();
        public List<GunWeaponUpgrader> weaponUpgrader = new List<GunWeaponUpgrader>();

        public void SortList()
        {
            weaponUpgrader.Clear();

            for (int i = 0; i < gunButtons.Count; i++)
            {
                if (DataManager.Instance.Gamedata.Unlockgun.Contains(gunButtons[i].name))
                {
                    weaponUpgrader.Add(gunButtons[i].GetComponent<GunWeaponUpgrader>());
                }
            }

            if (weaponUpgrader != null)
            {
                SortingsButtons();
            }
        }

        public void SortingsButtons()
        {

            // Each parent is moved to first sibling in turn, so the last unlocked button ends up
            // first: unlocked A, B, C end in the order C, B, A.
            for (int i = 0; i < weaponUpgrader.Count; i++)
            {
                weaponUpgrader[i].gameObject.transform.parent.gameObject.transform.SetAsFirstSibling();
            }
        }
    }
}
