/*
 * The LAN mode selection screen. Clicking a mode button highlights it, stores its name as
 * CurrentGamemode, and pushes that mode into GameManager and GameModeManager. OnEnable resets the
 * selection to DeathMatch and shows the description at index 1. OnClickNextButton opens the game
 * data set panel behind a screen fade, and other panels read CurrentGamemode for the mode label
 * and sprite.
 */
using torrelio.ui.mazemilitia;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Ixnenor.MazeMilitia.Gameplaycode;

namespace com.ixnenor.mazemilitia
{
    public class LANModeSelectPanel : MonoBehaviour
    {
        /// <summary>
        /// Raised only through OnGameModeSelected, which checks for no subscriber.
        /// </summary>
        public Action<GameMode> gameModeSelected;

        [Header("Selected Mode Panel Text")]
        public Text descriptionText;
        public Button[] ModeButtons;

        [HideInInspector]
        public string selectedModeName;
        private string currentgamemode;
        /// <summary>
        /// Indexed by DescriptionModeWise, so valid indices are 0 to 2.
        /// </summary>
        private List<string> Description = new List<string>()
        {
            "The ultimate test of your survival skills, no re-spawing here.\nBe the last one alive and cross the exit gate to win the round.",
            "You're all on your own, kill as many as you can. \nPlayer with the highest score at the end of the round wins.",
            "2x Damage for all the weapons. All-Vs-All.\nPlayer with the highest score at the the end of the round wins."
        };

        private void OnGameModeSelected(GameMode gameMode)
        {
            if (gameModeSelected != null)
                gameModeSelected(gameMode);
        }

        #region Getter / Setter

        public string CurrentGamemode
        {
            get
            {
                return currentgamemode;
            }

            set
            {
                currentgamemode = value;
            }

        }
        #endregion

        private void OnEnable()
        {
            // Cleared first, then set to "DeathMatch" by the OnGamemodeShieldImage call below.
            CurrentGamemode = null;
            DescriptionModeWise(1);
            OnGamemodeShieldImage("DeathMatch");
        }

        public void EnableInUi()
        {
            MainMenuManager.Instance.SetBackButtonPressEvent (()=> {
                UIManager.Instance.lan_CreateJoinPanel.EnableInUi();
                DisableInUi();
            }, true);
            gameObject.SetActive(true);
            MainMenuManager.Instance.EnableBackButton (true);
        }

        public void DisableInUi()
        {
            gameObject.SetActive(false);

        }

        public void DescriptionModeWise(int description)
        {
            descriptionText.text = Description[description];
        }

        /// <summary>
        /// onClickButton is compared with each button's GameObject name. The matching button's
        /// first child is shown and all others are hidden. If no name matches, every highlight is
        /// hidden and selectedModeName keeps its old value, while CurrentGamemode and the game type
        /// still take the new string.
        /// </summary>
        public void OnGamemodeShieldImage(string onClickButton)
        {
            CurrentGamemode = onClickButton;
            SetGameType(onClickButton);
            for (int i = 0; i < ModeButtons.Length; i++)
            {
                if (ModeButtons[i].name == onClickButton)
                {
                    selectedModeName = onClickButton;
                    ModeButtons[i].gameObject.transform.GetChild(0).gameObject.SetActive(true);
                }
                else
                {
                    ModeButtons[i].gameObject.transform.GetChild(0).gameObject.SetActive(false);
                }
            }
        }
        /// <summary>
        /// GameManager.gametype and GameModeManager's current mode are both set from the same name,
        /// so they stay in step.
        /// </summary>
        private void SetGameType(string gameModeName)
        {
            GameManager.Instance.gametype = GameModeManager.Instance.GetGameModeBy(gameModeName);
            GameModeManager.Instance.SetGameMode(gameModeName);


        }
        public void OnClickNextButton()
        {
            ScreenFader.Instance.StartFadeInOut(0.1f, 0.5f, null, () =>
            {
                DisableInUi();
                UIManager.Instance.lan_GameDataSetPanel.EnableInUi();


            });
        }
    }

}
