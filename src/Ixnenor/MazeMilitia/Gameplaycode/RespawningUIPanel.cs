/*
 * Runs the screen shown after the player dies: a countdown text, a respawn button that can skip
 * the wait, and spectator controls for watching other players. EnableInUi starts the countdown and
 * stores a one-shot action. When the countdown ends or the button is pressed, the screen fades,
 * the stored action runs once and the panel hides. respawnLtDescr marks whether a countdown is
 * live, and StopRespawnCountDown clears it, so a second stop does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using com.ixnenor.mazemilitia;
using torrelio.ui.mazemilitia;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class RespawningUIPanel : MonoBehaviour
    {
        public Text respawningText;
        public Button respawnButton;
        public GameObject spectatorControllers;

        public ICommand nextDeadCameraTargetCommand = new NextDeadCameraTargetCommand();
        public ICommand prevDeadCameraTargetCommand = new PreviousDeadCameraTargetCommand();

        private System.Action _countDownCompletionAction;
        private LTDescr respawnLtDescr;
        private MovementEffects.CoroutineHandle _respawnButtonHandler;
      
        #region UI_METHODS

        /// <summary>
        /// Shows the spectator controls and jumps to the next target at once. Because this goes
        /// through the button handler, it also logs an analytics click.
        /// </summary>
        public void OnDeadCameraEffectCompleted()
        {
            EnableSpectatorControllers(true);
            OnNextPlayerForSpectatorCameraButtonClicked();
        }

        public void OnRoundLimitReachedAndRoundCompleted()
        {
            EnableInUi(false);
        }
        /// <summary>
        /// If the player is dead and user can't wait for respawn timer to end  
        /// </summary>
        public void DisableInUi()
        {
            EnableInUi(false);
        }
        /// <summary>
        /// respawnable sets the button's visibility both when showing and when hiding. When
        /// enabling, the countdown starts before SetActive, and OnEnable then locks the button; two
        /// seconds later ManageRespawnButton unlocks it only if more than 5 seconds remain in the
        /// round. When disabling, the countdown is cancelled and the stored action is dropped
        /// without running.
        /// </summary>
        public void EnableInUi(bool isEnable, bool respawnable = true, System.Action countDownCompletionAction = null)
        {
            respawnButton.gameObject.SetActive(respawnable);
            if (respawnable)
            {
                if (isEnable)
                {
                    StartRespawnCountDown();
                    _countDownCompletionAction = countDownCompletionAction;
                    this.InvokeAction(() => ManageRespawnButton(), 2); // avoiding the mass click bug.
                }
                else
                {
                    StopRespawnCountDown();
                    _countDownCompletionAction = null;
                }
            }
            gameObject.SetActive(isEnable);
        }
        #endregion

        #region UI_METHODS

        /// <summary>
        /// Cancels the tween and clears its handle through OnCountDownCompleted, so a later call
        /// finds null and returns. The stored action is not run here.
        /// </summary>
        private void StopRespawnCountDown()
        {
            if (respawnLtDescr != null)
            {
                DebugHelper.Log("Respawn timer lean tween cancel : "+respawnLtDescr.uniqueId);
                LeanTween.cancel(respawnLtDescr.uniqueId);
                OnCountDownCompleted();
            }
        }

        /// <summary>
        /// Starts the button-lock coroutine alongside the countdown. The countdown ticks
        /// SetRespawnInTimeText, and at its end it fades the screen in with OnCountDownCompleted
        /// and a callback that respawns and starts the fade out 0.6 seconds later.
        /// </summary>
        private void StartRespawnCountDown()
        {
            _respawnButtonHandler=MovementEffects.Timing.RunCoroutine(RespawnButtonManager());
           
            respawningText.gameObject.SetActive(true);
            respawnLtDescr = com.ixnenor.mazemilitia.UIManager.Instance.StartCountDown(torrelio.ui.mazemilitia.DataManager.Instance.timeToWaitBeforeRespawning, SetRespawnInTimeText, () =>ScreenFader.Instance.FadeIn(0.2f,OnCountDownCompleted,()=>
            {
                CallRespawn();
                this.InvokeAction(() =>ScreenFader.Instance.Fadeout(0.2f),0.6f);
            }));
        }
        private IEnumerator<float> RespawnButtonManager()
        {
            // Locks the button 3 seconds before the countdown ends; with a 10 second wait, it
            // locks at 7 seconds.
            yield return MovementEffects.Timing.WaitForSeconds(torrelio.ui.mazemilitia.DataManager.Instance.timeToWaitBeforeRespawning - 3);
            respawnButton.interactable = false;
        }
        private void OnCountDownCompleted()
        {
            respawningText.gameObject.SetActive(false);
            respawnLtDescr = null;
        }
        private void SetRespawnInTimeText(float value)
        {
            Utility.SetTimeInText(value, respawningText);
        }

        /// <summary>
        /// It invokes the countdown completion action and hides the panel
        /// </summary>
        private void CallRespawn()
        {
            // The action is cleared right after it runs so no later path can repeat it;
            // EnableInUi(false) then hides the panel.
            if (_countDownCompletionAction != null)
            {
                _countDownCompletionAction();
                _countDownCompletionAction = null;
            }
            EnableInUi(false);
        }

        private void EnableSpectatorControllers(bool isEnable)
        {
            spectatorControllers.SetActive(isEnable);
        }
        #endregion

        private void ManageRespawnButton()
        {

            // Keeps the button locked when the round is nearly over, and does nothing when there
            // is no GameManager.
            if (GameManager.Instance && GameManager.Instance.secondsRemainingInRound> 5 )
            {
                respawnButton.interactable = true;
                
            }
        }

        #region UnityCallbacks

        private void OnEnable()
        {
	        respawnButton.interactable = false;
			EnableSpectatorControllers(false);
        }
        private void OnDisable()
        {
            // Kills the lock coroutine and cancels any live countdown so neither fires while the
            // panel is hidden.
            MovementEffects.Timing.KillCoroutines(_respawnButtonHandler);
            StopRespawnCountDown();
        }
        #endregion

        /// <summary>
        /// Called when On Respawn Button Pressed
        /// </summary>
        public void RespawnButtonPressed()
        {
           // Follows the same fade sequence as a finished countdown, but the fade out takes 0.8
           // rather than 0.2.
           ScreenFader.Instance.FadeIn(0.2f,StopRespawnCountDown,()=>
           {
               CallRespawn();
               this.InvokeAction(()=>ScreenFader.Instance.Fadeout(0.8f),0.6f);
           });
        }

		/// <summary>
		/// Called when On Change Camera Button Pressed
		/// </summary>
		public void OnChangeCameraViewButtonClicked()
		{
			Analytics.LogRespawnScreenItemClick("ChangeCameraMode");
			torrelio.ui.mazemilitia.MainMenuManager.Instance.inGamePlayui.OnChangeCameraViewButtonClicked();
		}

		/// <summary>
		/// Called when On Next Player In Spectator Mode Button Clicked
		/// </summary>
		public void OnNextPlayerForSpectatorCameraButtonClicked()
        {
			Analytics.LogRespawnScreenItemClick("SwitchToNextPlayer");
			nextDeadCameraTargetCommand.Execute();
        }

		/// <summary>
		/// Called when On Previous Player In Spectator Mode Button Clicked
		/// </summary>
		public void OnPrevPlayerForSpectatorCameraButtonClicked()
        {
			Analytics.LogRespawnScreenItemClick("SwitchToPrevPlayer");
			prevDeadCameraTargetCommand.Execute();
        }

		/// <summary>
		/// Called when On Disconnect Button Clicked
		/// </summary>
		public void OnDisconnectButton()
        {

            // Cancels the countdown without running the stored action; deactivating the object
            // then triggers OnDisable.
            StopRespawnCountDown();
            gameObject.SetActive(false);
        }
    }
}
