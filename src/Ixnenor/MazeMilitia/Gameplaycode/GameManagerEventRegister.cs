/*
 * Subscribes gameplay UI panels, the scoreboard and the data store to GameManager events, and
 * subscribes GameManager to a round-time UI event and an auto-fire settings event. It removes the
 * same subscriptions when this object is destroyed. Start first copies the saved auto-fire setting
 * into GameManager, then waits two end-of-frame yields and one second before registering. The
 * _registered flag ties the two halves together, so teardown runs only after registration has
 * happened.
 */
using System.Collections;
using torrelio.ui.mazemilitia;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class GameManagerEventRegister : MonoBehaviour
    {
        /// <summary>
        /// Set only at the end of RegisterMethods. If the object is destroyed during the Start
        /// delay, Unity stops the coroutine, the flag stays false and UnregisterMethods removes
        /// nothing.
        /// </summary>
        bool _registered;

        /// <summary>
        /// Every += here has a matching -= in UnregisterMethods, and a handler added without its
        /// twin stays attached after this object is gone. The round-time and auto-fire
        /// subscriptions run the other way, with UI objects publishing and GameManager listening.
        /// </summary>
        private void RegisterMethods()
        {
            GameManager.Instance.minimap.minimapSwitched += StartScreenUIManager.Instance.EnableInputForGamePlayUI;
            GameManager.gameRestart += MainMenuManager.Instance.scoreboardPanel.OnGameRestart;
            GameManager.Instance.roundLimitReached += MainMenuManager.Instance.inGamePlayui.respawningUiPanel.OnRoundLimitReachedAndRoundCompleted;
            GameManager.gameRestart += MainMenuManager.Instance.inGamePlayui.OnGameRestart;
            GameManager.Instance.roundLimitReached += MainMenuManager.Instance.inGamePlayui.OnRoundLimitReachedAndRoundCompleted;
            GameManager.Instance.winMission += MainMenuManager.Instance.isWonMission;
            GameManager.Instance.roundLimitReached += DataManager.Instance.OnRoundLimitReached;
            MainMenuManager.Instance.inGamePlayui.OnUpdateRoundTime += GameManager.Instance.RoundTimeUpdated;
            GameManager.Instance.freezeTimeStart += MainMenuManager.Instance.inGamePlayui.OnFreezeTimeStart;
            MainMenuManager.Instance.mainMenuHeading.settingsPanel.autoFirePropertyChanged += GameManager.Instance.OnAutoFirePropertyChanged;
            _registered = true;
        }

        private void UnregisterMethods()
        {
            // GameManager.Instance uses Unity's object truth test, so a destroyed GameManager
            // reads false and the whole block is skipped, including the removals from the static
            // gameRestart event.
            if (_registered && GameManager.Instance)
            {
                GameManager.Instance.minimap.minimapSwitched -= StartScreenUIManager.Instance.EnableInputForGamePlayUI;
                GameManager.gameRestart -= MainMenuManager.Instance.scoreboardPanel.OnGameRestart;
                GameManager.Instance.roundLimitReached -= MainMenuManager.Instance.inGamePlayui.respawningUiPanel.OnRoundLimitReachedAndRoundCompleted;
                GameManager.gameRestart -= MainMenuManager.Instance.inGamePlayui.OnGameRestart;
                GameManager.Instance.roundLimitReached -= MainMenuManager.Instance.inGamePlayui.OnRoundLimitReachedAndRoundCompleted;
                GameManager.Instance.winMission -= MainMenuManager.Instance.isWonMission;
                GameManager.Instance.roundLimitReached -= DataManager.Instance.OnRoundLimitReached;
                MainMenuManager.Instance.inGamePlayui.OnUpdateRoundTime -= GameManager.Instance.RoundTimeUpdated;
                GameManager.Instance.freezeTimeStart -= MainMenuManager.Instance.inGamePlayui.OnFreezeTimeStart;
                MainMenuManager.Instance.mainMenuHeading.settingsPanel.autoFirePropertyChanged -= GameManager.Instance.OnAutoFirePropertyChanged;
            }
        }

        /// <summary>
        /// GameManager events raised before this delay ends reach none of the handlers registered
        /// below.
        /// </summary>
        private IEnumerator Start()
        {
            GameManager.Instance.AutoFireOn = torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.gameSettings.autoFire;
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForSeconds(1);
            RegisterMethods();
        }

        void OnDestroy()
        {
            UnregisterMethods();
        }
    }
}
