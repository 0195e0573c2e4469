/*
 * Connects the main menu, in-game UI, currency, data, purchase and game-mode managers by
 * subscribing handlers to their events, and removes the same set when destroyed. LateStartMethod
 * performs the subscription and marks it done; StartGameUI calls it through RegisterUiEvents after
 * enabling the main UI. OnDestroy unsubscribes only if that flag is set, so a register destroyed
 * before LateStartMethod removes nothing.
 */
using torrelio.ui.mazemilitia;
using com.ixnenor.mazemilitia;
using Ixnenor.MazeMilitia.Gameplaycode;
using UnityEngine;

namespace torrelio.ui.mazemilitia {
    
    public class StartScreenUIEventRegister : MonoBehaviour
    {
        public Transform myTransform;
        
        private bool _isRegistrationDone;

        /// <summary>
        /// Gives the game-mode manager the round countdown and respawn UI handlers; RegisterMethods
        /// registers this as the game-mode initialization callback.
        /// </summary>
        void AssignMethodsForGameMode() {

            GameModeManager.Instance.AssignMethods(
                MainMenuManager.Instance.inGamePlayui.StartRoundTimeCountDown,
                MainMenuManager.Instance.inGamePlayui.EnableRespawningUI
            );
        }

        /// <summary>
        /// Every singleton referenced here must already exist, and MainMenuManager's child panels
        /// must be assigned, since each line dereferences them.
        /// </summary>
        void RegisterMethods()
        {
            CurrencyManager.Instance.missionCreditsUpdated += MainMenuManager.Instance.inGamePlayui.
                UpdateMissionCreditsText;
            CurrencyManager.Instance.missionCreditsUpdated += MainMenuManager.Instance.inGameRespawn.
                UpdateMissionCreditsText;
            // Forwards mission credit changes in the game start data to the currency manager.
            Ixnenor.MazeMilitia.Gameplaycode.DataManager.Instance.gameStartData.missionCreditChangedAction +=
                CurrencyManager.Instance.OnMissionCreditValueChanged;

            GameModeManager.Instance.RegisterGameModeInitializationCallback(AssignMethodsForGameMode);

            MainMenuManager.Instance.scoreboardPanel.scoreboardCountDownCompleted += MainMenuManager.Instance.inGamePlayui.OnEventBeforeRestartAfterRoundLimitReached;

            // Both the LAN and the online mode panels report the chosen mode to the same
            // SetGameMode.
            UIManager.Instance.lan_ModeSelectPanel.gameModeSelected += GameModeManager.Instance.SetGameMode;
            UIManager.Instance.online_ModeSelectPanel.gameModeSelected += GameModeManager.Instance.SetGameMode;

            DataManager.Instance.Gamedata.propertyValueChanged += MainMenuManager.Instance.mainMenuHeading.ValueChanged;
            DataManager.Instance.Gamedata.propertyValueChanged += MainMenuManager.Instance.scoreboardPanel.ValueChanged;
            DataManager.Instance.Gamedata.propertyValueChanged += MainMenuManager.Instance.inGameRespawn.ValueChanged;
            IAPurchaser.Instance.propackPurchased += MainMenuManager.Instance.OnPropackPurchased;
            IAPurchaser.Instance.inAppItemPurchased += MainMenuManager.Instance.InAppItemPurchased;
            MainMenuManager.Instance.inGamePlayui.OnUpdateRoundTime += NetworkManager.Instance.UpdateRoundTime;
        }

        /// <summary>
        /// Mirrors RegisterMethods entry for entry; a handler added there without a matching
        /// removal here stays attached after this object is destroyed.
        /// </summary>
        void UnregisterMethods()
        {
            CurrencyManager.Instance.missionCreditsUpdated -= MainMenuManager.Instance.inGamePlayui.
                UpdateMissionCreditsText;
            CurrencyManager.Instance.missionCreditsUpdated -= MainMenuManager.Instance.inGameRespawn.
                UpdateMissionCreditsText;
            Ixnenor.MazeMilitia.Gameplaycode.DataManager.Instance.gameStartData.missionCreditChangedAction -=
                CurrencyManager.Instance.OnMissionCreditValueChanged;
            
            // The false argument removes the callback that the one-argument call in
            // RegisterMethods added.
            GameModeManager.Instance.RegisterGameModeInitializationCallback(AssignMethodsForGameMode, false);

            MainMenuManager.Instance.scoreboardPanel.scoreboardCountDownCompleted -= MainMenuManager.Instance.inGamePlayui.OnEventBeforeRestartAfterRoundLimitReached;

            UIManager.Instance.lan_ModeSelectPanel.gameModeSelected -= GameModeManager.Instance.SetGameMode;
            UIManager.Instance.online_ModeSelectPanel.gameModeSelected -= GameModeManager.Instance.SetGameMode;

            DataManager.Instance.Gamedata.propertyValueChanged -= MainMenuManager.Instance.mainMenuHeading.ValueChanged;
            DataManager.Instance.Gamedata.propertyValueChanged -= MainMenuManager.Instance.scoreboardPanel.ValueChanged;
            DataManager.Instance.Gamedata.propertyValueChanged -= MainMenuManager.Instance.inGameRespawn.ValueChanged;
            IAPurchaser.Instance.propackPurchased -= MainMenuManager.Instance.OnPropackPurchased;
            IAPurchaser.Instance.inAppItemPurchased -= MainMenuManager.Instance.InAppItemPurchased;
            MainMenuManager.Instance.inGamePlayui.OnUpdateRoundTime -= NetworkManager.Instance.UpdateRoundTime;
        }

        /// <summary>
        /// Call once: a second call would add every handler again, while OnDestroy removes only one
        /// copy.
        /// </summary>
        public void LateStartMethod() {
            RegisterMethods();
            _isRegistrationDone = true;
        }

        private void OnDestroy()
        {
            if (_isRegistrationDone)
            { UnregisterMethods(); }
        }
    }
}
