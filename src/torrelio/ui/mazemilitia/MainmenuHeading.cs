/*
 * Fills the main menu's top bar from DataManager's game data each time it is enabled, then keeps
 * it current. ValueChanged animates cash and gold changes, and CheckLevelUpgrader turns experience
 * into levels, records the old and new level in PlayerPrefs, and queues the level-up popup. Both
 * OnEnable and CheckLevelUpgrader end in TopBarValues, which redraws the slider, the label and the
 * medal. The medal atlas is cached by path in medalAtlasPath and medalSpritesAtlas, and is removed
 * before a different one is loaded and again when the bar is disabled. The left side buttons
 * follow whether MyFB reports read permissions.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using com.ixnenor.mazemilitia;
using Ixnenor.MazeMilitia.Gameplaycode;

namespace torrelio.ui.mazemilitia
{
    /// <summary>
    /// The main menu's top bar: player name, cash, gold, level with medal and XP, the back and exit
    /// buttons, the settings panel and the left side buttons (leaderboard, invitations, news feed).
    /// </summary>
    public class MainmenuHeading : MonoBehaviour
    {
        [Header("Top Bar")]
        public Text playerName;
        public Text cashText;
        public Text goldText;
        public Text levelText;
        public Image levelImage;
        public Slider levelSlider;

        [Header("Buttons")]
        public Button Backbuttons;
        public Button Exitbuttons;
        public Button leaderboardButton;
        public Button fbConnectButton;
        public Button newsFeedButton;
        public InviteButton inviteButton;
        public Image NewMedalImage;

        [Header("Panels")]
        public SettingScript settingsPanel;
        public FBLeaderboard fbLeaderboard;

        private Atlas medalSpritesAtlas;
        private string medalAtlasPath;
        /// <summary>
        /// Set on the first level gained within one CheckLevelUpgrader call, so OldLevel is written
        /// only once, with the level before any gain; cleared again at the end of that call.
        /// </summary>
        private bool oldsave;

        private void OnEnable()
        {
            SetTextInUI(DataManager.Instance.Gamedata.playerProfile.playerName);
            cashText.text = string.Empty + DataManager.Instance.Gamedata.Cash;
            goldText.text = string.Empty + DataManager.Instance.Gamedata.Gold;
            TopBarValues();
        }

        private void OnDisable()
        {
            RemoveMedalAtlas();
        }

        public void SetTextInUI(string name)
        {
            // A null separator splits on whitespace, and only the first word is shown, uppercased:
            // "ace pilot" shows "ACE". An empty name yields one empty entry, so the label is
            // blanked.
            string[] array = name.Split((char[])null);
            playerName.text = array[0].ToUpper();
        }

        public void ValueChanged(string propertyname, object value)
        {
            // Only "cash" and "gold" update the bar; any other property name is ignored.
            switch (propertyname)
            {
                case "cash":
                    ChangeText(cashText, value.ToString());
                    break;
                case "gold":
                    ChangeText(goldText, value.ToString());
                    break;
            }
        }

        private void ChangeText(Text text, string value)
        {
            // While the bar is not active in the hierarchy, the value is written at once, with no
            // sound and no tween.
            if (!gameObject.activeInHierarchy)
            {
                text.text = value;
                return;
            }
            AudioManager.Instance.PlaySFX("Gold & Cash");
            // Counts from the number currently shown to the new value over one second, writing the
            // truncated integer on each update. The current text must parse as an integer.
            LeanTween.value(text.gameObject, Convert.ToInt32(text.text), float.Parse(value), 1f).setOnUpdate(delegate (float val)
            {
                text.text = ((int)val).ToString();
            });
        }

        /// <summary>
        /// Levels up while the experience reaches the next level's value (as the scoreboard does),
        /// queues the level-up popup with its bonus when the level changed, and refreshes the bar.
        /// </summary>
        public void CheckLevelUpgrader()
        {
            // Each pass spends one level's cost. For example, at level 3 with LevelUpValues[3] =
            // 100 and 250 experience, the first pass leaves 150 at level 4. If LevelUpValues[4] is
            // 200, the loop stops there. LevelUpValues needs an entry for every level that can be
            // reached.
            while (DataManager.Instance.Gamedata.Experience >= DataManager.Instance.LevelUpValues[DataManager.Instance.Gamedata.Level])
            {
                if (!oldsave)
                {
                    oldsave = true;
                    PlayerPrefs.SetInt("OldLevel", DataManager.Instance.Gamedata.Level);
                }
                DataManager.Instance.Gamedata.Experience -= DataManager.Instance.LevelUpValues[DataManager.Instance.Gamedata.Level];
                // The level stops at 50. At 50 the loop still subtracts LevelUpValues[50] but
                // never raises the level.
                if (DataManager.Instance.Gamedata.Level <= 49)
                {
                    DataManager.Instance.Gamedata.Level++;
                }
            }
            // NewLevel is written, and the game saved, only when this call gained at least one
            // level.
            if (oldsave)
            {
                oldsave = false;
                PlayerPrefs.SetInt("NewLevel", DataManager.Instance.Gamedata.Level);
                DataManager.Instance.SaveGameData(false);
            }
            // This compares the stored values, which remain from earlier calls, so the popup is
            // queued whenever they differ, even if this call gained no level.
            if (PlayerPrefs.GetInt("OldLevel") != PlayerPrefs.GetInt("NewLevel"))
            {
                LevelupgradePopup levelUpgradePopup = MainMenuManager.Instance.levelUpgradePopup;
                int newLevel = PlayerPrefs.GetInt("NewLevel");
                // The bonus index is clamped to the last entry: with 20 entries, a new level of 25
                // reads index 19.
                if (levelUpgradePopup.BonusCaseValue.Length > 0)
                    levelUpgradePopup.totalCash = levelUpgradePopup.BonusCaseValue[Mathf.Min(newLevel, levelUpgradePopup.BonusCaseValue.Length - 1)];
                if (levelUpgradePopup.BonusGoldValue.Length > 0)
                    levelUpgradePopup.totalGold = levelUpgradePopup.BonusGoldValue[Mathf.Min(newLevel, levelUpgradePopup.BonusGoldValue.Length - 1)];
                // The check keeps the popup from being queued twice.
                if (!MainMenuManager.Instance.popupSequencers.popups.Contains("LevelupgradePopup"))
                    MainMenuManager.Instance.popupSequencers.popups.Add("LevelupgradePopup");
            }
            TopBarValues();
        }

        private void TopBarValues()
        {
            int level = DataManager.Instance.Gamedata.Level;
            levelSlider.maxValue = DataManager.Instance.LevelUpValues[level];
            levelSlider.value = DataManager.Instance.Gamedata.Experience;
            levelText.text = "Level " + level;
            string atlasPath = "GUI/Medal/" + MainMenuManager.Instance.GetMedalAtlasName(level);
            // The atlas is reloaded only when the level maps to a different atlas name than the
            // one loaded.
            if (atlasPath != medalAtlasPath)
            {
                RemoveMedalAtlas();
                medalAtlasPath = atlasPath;
                medalSpritesAtlas = AtlasManager.Instance.LoadAtlasAtPath(medalAtlasPath);
            }
            // Within the atlas, each medal sprite is named by its level number.
            medalSpritesAtlas.AssignSprite(levelImage, level.ToString());
        }

        private void RemoveMedalAtlas()
        {
            // A null path means no atlas is held. Clearing it stops a later call from removing the
            // same atlas twice.
            if (medalAtlasPath != null)
            {
                AtlasManager.Instance.RemoveAtlas(medalAtlasPath);
                medalAtlasPath = null;
            }
        }

        /// <summary>
        /// The invitations button counts incoming game requests, which come only to a Facebook user.
        /// </summary>
        public void InviteButtonCheck()
        {
            inviteButton.gameObject.SetActive(MyFB.Instance.HaveReadPermissions());
        }

        /// <summary>
        /// The news feed is reached from the main menu only.
        /// </summary>
        public void ManageNewsFeedButton()
        {
            newsFeedButton.gameObject.SetActive(MainMenuManager.Instance.gameObject.activeInHierarchy);
        }

        /// <summary>
        /// After the Facebook login state is known: the leaderboard for a Facebook user, else the connect button.
        /// </summary>
        public void RefreshLeftSideButtons()
        {
            bool loggedIn = MyFB.Instance.HaveReadPermissions();
            leaderboardButton.gameObject.SetActive(loggedIn);
            fbConnectButton.gameObject.SetActive(!loggedIn);
            InviteButtonCheck();
            ManageNewsFeedButton();
        }

        public void OnSettingButtonPressed()
        {
            settingsPanel.gameObject.SetActive(true);
        }
    }
}
