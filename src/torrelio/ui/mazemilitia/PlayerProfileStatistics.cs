/*
 * Fills the profile statistics panel from saved game data each time it is shown, and picks the
 * weapon with the highest kill count as the best weapon. The weapon atlas is loaded on enable and
 * removed on disable, so it is held only while the panel is visible.
 */
using com.ixnenor.mazemilitia;
using Ixnenor.MazeMilitia.Gameplaycode;
using UnityEngine;
using UnityEngine.UI;


namespace torrelio.ui.mazemilitia
{
    public class PlayerProfileStatistics : MonoBehaviour
    {
        public Text gamePlayedText, killsText, deathKillsText, victoriesText;
        public Text bestWeaponNameText;
        public Image bestWeaponImage;
        public Text nobestWeaponText;
        public GameObject unlockGunScrollViewContent;
        Atlas weaponAtlas;

        void OnEnable()
        {
            gamePlayedText.text = DataManager.Instance.Gamedata.GamesPlayed.ToString();
            killsText.text = DataManager.Instance.Gamedata.Kills.ToString();
            deathKillsText.text = DataManager.Instance.Gamedata.Deaths.ToString();
            victoriesText.text = DataManager.Instance.Gamedata.Victories.ToString();
            weaponAtlas = AtlasManager.Instance.LoadAtlasAtPath("GUI/GunWeapons");
            GetBestWeapon();
        }

        void OnDisable()
        {
            AtlasManager.Instance.RemoveAtlas("GUI/GunWeapons");
        }

        /// <summary>
        /// When kills are recorded, the key with the largest count names the weapon: its sprite
        /// comes from the atlas by that key, and its label from the matching gun button's second
        /// child. With no kills, the image is hidden and the no-weapon text is shown.
        /// </summary>
        void GetBestWeapon()
        {
            string temp = null;
            if (DataManager.Instance.Gamedata.killCount.customList.Count > 0)
            {
                temp = DataManager.Instance.Gamedata.killCount.FindKeyOfMaxValue();
                DebugHelper.Log("BestWeapon kill Count : " + DataManager.Instance.Gamedata.killCount[temp] + " : " + temp);
            }
            if (!string.IsNullOrEmpty(temp))
            {
                bestWeaponImage.gameObject.SetActive(true);
                nobestWeaponText.gameObject.SetActive(false);
                weaponAtlas.AssignSprite(bestWeaponImage, temp);
                bestWeaponNameText.text = temp;
                // The raw key stays as the label when no button has that name; the loop does not
                // stop early, so the last match wins.
                for (int i = 0; i < MainMenuManager.Instance.gunSelectPanel.gunsButtons.Length; i++)
                {
                    if (MainMenuManager.Instance.gunSelectPanel.gunsButtons[i].name == temp)
                    {
                        bestWeaponNameText.text = MainMenuManager.Instance.gunSelectPanel.gunsButtons[i].transform.GetChild(1).GetComponent<Text>().text;
                    }
                }
            }
            else
            {
                bestWeaponNameText.text = string.Empty;
                bestWeaponImage.gameObject.SetActive(false);
                nobestWeaponText.gameObject.SetActive(true);
            }
        }
    }
}
