/*
 * Edits the player's display name. On enable, the input box is filled with the first word of the
 * saved name and focused. OpenPopup grows the first child from zero to full scale over 0.2 seconds
 * and activates the popup when the tween starts. OnUpdateUserDisaplyName saves non-empty input,
 * shows it in the main-menu heading and trims the box back to the first word.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Ixnenor.MazeMilitia.Gameplaycode;
namespace torrelio.ui.mazemilitia
{
    public class EnterNamePopup : MonoBehaviour
    {
        public InputField editBox;

        public Button okBtn;

        void OnEnable()
        {
            // Split() with no arguments splits on whitespace, so a saved name of "Sam Lee"
            // prefills "Sam".
            var playerName = DataManager.Instance.Gamedata.playerProfile.playerName.Split();
            editBox.text = "" + playerName[0];
            editBox.Select();
        }
        public void OpenPopup(bool dText = false)
        {
            gameObject.transform.GetChild(0).localScale = Constants.vector3Zero;
            LeanTween.scale(gameObject.transform.GetChild(0).gameObject, Constants.vector3One, 0.2f).setEase(LeanTweenType.easeInOutCubic).setOnStart(() =>
            {
                gameObject.SetActive(true);
            });
        }

        public void OnUpdateUserDisaplyName()
        {
            // Empty input is ignored and the saved name stays unchanged.
            if (!string.IsNullOrEmpty(editBox.text))
            {
                DataManager.Instance.Gamedata.playerProfile.playerName = editBox.text;
                MainMenuManager.Instance.mainMenuHeading.SetTextInUI(DataManager.Instance.Gamedata.playerProfile.playerName);
                DataManager.Instance.SaveGameData(true);
                var playerName = DataManager.Instance.Gamedata.playerProfile.playerName.Split();
                editBox.text = "" + playerName[0];
            }
        }
    }
}
