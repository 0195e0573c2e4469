/*
 * Runs the in-match touch HUD: the health and armour bars, the explosive-weapon slide-out menu,
 * the round and freeze-time countdowns, the weapon pickup prompt, queued achievement toasts and
 * the leave-match flow. It reads the local player's health from GameManager, stock and limits from
 * DataManager and MainMenuManager, and reports taps outward through the nonLauncherWeaponRequested
 * and medKitUsed delegates and the two command objects. ShowHealth and ShowKevlarHealth only set
 * target values; Update eases the bars toward them every frame. Countdowns, blinkers and pulses
 * run as Timing coroutines whose handles are kept so a restart can kill the previous one first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CnControls;
using com.ixnenor.mazemilitia;
using MovementEffects;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Ixnenor.MazeMilitia.Gameplaycode;
using Object = System.Object;
using GameManager = Ixnenor.MazeMilitia.Gameplaycode.GameManager;


namespace torrelio.ui.mazemilitia
{
    /// <summary>
    /// Dying hides the HUD by deactivating this GameObject, and spawning shows it again, so
    /// OnDisable and OnEnable run once per life and act as the per-life teardown and reset.
    /// </summary>
    public class InGamePlayUi : MonoBehaviour
    {
        #region Serializable Fields

        [Header("Arrays")]
        public GameObject[] tutorialButtons;

        [Header("GameObject")]
        public GameObject explosiveMenu;
        public GameObject fullGameplayControls;
        public GameObject gunPickupMenu;
        public GameObject achivementNotification;
        public GameObject waitingForOther;
        public GameObject optionMenuPanel;

        [Header("Buttons")]
        public Button aimButton;

        [Header("Buttons")]
        public Button reloadButton;
        public Button flamethrowerFireButton;
        public Button addHealthButton;
        public Button cameraChangeButton;
        public Button remoterFireButton;

        [Header("Images")] public Image deadPlayerGunImage;
        [Header("Images")] public Image notActivePropack;
        public Image achievementIcon;
        public Image medkitBlack;
        public Image medkitGreen;
        public Image menuOpen;
        public Image menuClose;
        public Image healthFill;
        public Image armourFill;

        [Header("Text")]
        public Text healthValues;

        [Header("Text")]
        public Text kevlarHealthValue;

        public Text fragGranadeText;
        public Text remoterText;
        public Text pulsepistolText;
        public Text notificationText;
        public Text freezeTimeCountDownText;
        public Text roundTimeCountDowntext;
        public Text missionCreditText;
        public Text deadPlayerNameText;
        public Text achievementName;
        public Text achievementTitle;
        [Header("Boolean")]
        public bool turnOnRoundTimeText = false;

        [Header("Scripts")]
        public SensitiveJoystick movementJoystick;
        public TouchpadWithJoystickControls rotationTouchpad;
        public GunStatusShower gunStatus;
        public DeadInformationPanel deadInformationPanel;
        public RespawningUIPanel respawningUiPanel;
        /// <summary>
        /// Raised by NonLauncherWeaponButtonClicked with the tapped weapon's name, and only when
        /// something is subscribed.
        /// </summary>
        public Action<string> nonLauncherWeaponRequested;
        /// <summary>
        /// Raised once for each medkit actually consumed, after the stock and usage count have been
        /// updated.
        /// </summary>
        public Action medKitUsed;
        public BloodSplatEffectOnScreen bloodSplatEffect;
        #endregion

        #region CommandSetter
        /// <summary>
        /// Never executed in the shown code; only cameraModeChangerCommand is run, by the camera
        /// buttons.
        /// </summary>
        public ICommand topViewCameraNavigationUiToggleCommand = new TopViewCameraNavigationUIToggleCommand();
        public ICommand cameraModeChangerCommand = new NextCameraModeComand();
        #endregion

        #region DataMembers
        /// <summary>
        /// Queue of achievement names waiting while a toast is on screen;
        /// AchivementCloseNotification shows and removes the front entry.
        /// </summary>
        public List<string> achivementNames = new List<string>();
        /// <summary>
        /// Handles are kept so the matching coroutine can be killed before a new one starts, which
        /// stops two blinkers or countdowns from writing to the same text.
        /// </summary>
        private CoroutineHandle _roundTimeCoroutine;
        private CoroutineHandle _blinkTextCoroutine;
        private CoroutineHandle roundTimeTextColorBlinker;
        private CoroutineHandle _blinkPickupText;
        private CoroutineHandle _scalingObject;
        /// <summary>
        /// Set by WeaponPickupCollision and run at most once by PickupGun, which clears it
        /// afterwards.
        /// </summary>
        private Action gunPickup;
        private Vector3 _roundCountDownTextStartingPosition;
        /// <summary>
        /// Medkits used in the current life; reset on spawn and on restart, and checked against
        /// DataManager.medKitUsageLimit.
        /// </summary>
        private int medKitUsageCount = 0;
        /// <summary>
        /// Number of explosive slots hidden because their weapon has no ammo or no uses left, from
        /// 0 to 3.
        /// </summary>
        private int ammoExplosiveCounter = 0;
        private string _gameScene = string.Empty;
        /// <summary>
        /// Local X the explosive menu slides to when opened; 590 is used as the closed position.
        /// </summary>
        private float Explo_openValue;
        /// <summary>
        /// Guards StartRoundTimeTextColorBlinker so the once-a-second calls from CheckRoundTimer
        /// start one blinker only.
        /// </summary>
        private bool isRoundTimeTextBlinking;
        /// <summary>
        /// True while the explosive menu is open; flipped only in tween completion callbacks, so it
        /// keeps its old value during the 0.5 s slide.
        /// </summary>
        private bool _explosive;
        private bool _scorbord;
        [HideInInspector]
        public bool _achievementnotification;
        /// <summary>
        /// Multiplied by Time.deltaTime to get the per-frame easing factor for both bars in Update.
        /// </summary>
        public float healthAnimationSpeed = 2f;
        #endregion

        #region Properties
        /// <summary>
        /// The setter maps the hidden-slot count to an open position: 0→400, 1→447, 2→495, 3→545,
        /// so each hidden slot moves the open position toward the closed 590. Each of these cases
        /// also closes the menu; a value above 3 only stores the count.
        /// </summary>
        public int AmmoExplosiveCounter
        {
            get
            {
                return ammoExplosiveCounter;
            }
            set
            {
                ammoExplosiveCounter = value;
                switch (ammoExplosiveCounter)
                {
                    case 0:
                        Explo_openValue = 400;
                        CloseExplosiveMenu();
                        break;
                    case 1:
                        Explo_openValue = 447;
                        CloseExplosiveMenu();
                        break;
                    case 2:
                        Explo_openValue = 495;
                        CloseExplosiveMenu();
                        break;
                    case 3:
                        Explo_openValue = 545;
                        CloseExplosiveMenu();
                        break;
                }
            }
        }

        /// <summary>
        /// Called once per countdown tick with the remaining time, through UpdateRoundtime.
        /// </summary>
        public Action<TimeSpan> OnUpdateRoundTime;
        /// <summary>
        /// Written on every countdown tick and set to zero when the countdown runs out;
        /// StopRoundTimeCountDown leaves the last value.
        /// </summary>
        public TimeSpan remainingTime;
        #endregion

        #region Methods

        private void OnNonLauncherWeaponRequested(string weaponName)
        {
            if (nonLauncherWeaponRequested != null)
            {
                nonLauncherWeaponRequested(weaponName);
            }
        }

        private void OnMedkitUsed()
        {
            if (medKitUsed != null)
            {
                medKitUsed();
            }
        }

        /// <summary>
        /// Asks both managers to refresh remote values before the HUD's first OnEnable reads limits
        /// such as the medkit limit.
        /// </summary>
        private void Awake()
        {
            MainMenuManager.Instance.FetchRemoteValues();
            DataManager.Instance.FetchRemoteValues();
        }

        /// <summary>
        /// Runs on every reactivation, after a respawn too, so everything per-life is reset here:
        /// pickup button hidden, joysticks and explosive menu reset, counts rebuilt, medkit button
        /// back to full.
        /// </summary>
        private void OnEnable()
        {
            remoterFireButton.gameObject.SetActive(false);
            // Sorting order -10 draws the rotation touchpad's canvas behind canvases with a higher
            // order, so buttons on those canvases get touches first.
            rotationTouchpad.transform.parent.GetComponent<Canvas>().sortingOrder = -10;
            bloodSplatEffect.LoadTextures ();
            ResetUIElementsPositions ();

            if (GameManager.Instance && GameManager.Instance.LocalPlayer)
            {
                healthValues.text = string.Empty + GameManager.Instance.LocalPlayer.playerHealth.Health;
                healthFill.fillAmount = GameManager.Instance.LocalPlayer.playerHealth.Health / 100;
            }

            SetNonLauncherIconsAndCounts ();

            // Green overlay refilled and hidden; OnMedKitButtonClicked shows it and drains it
            // during use.
            medkitGreen.fillAmount = 1;
            medkitGreen.gameObject.SetActive(false);
            medkitBlack.gameObject.SetActive(true);

        }


        /// <summary>
        /// Toggles the parent, so the button's whole container appears or disappears with it.
        /// </summary>
        public void EnableCameraChangeButton(bool enable)
        {
            cameraChangeButton.transform.parent.gameObject.SetActive(enable);
        }

        /// <summary>
        /// Locks the camera-change and gun-status buttons for DataManager.playerHighlightTime
        /// seconds, then unlocks them with a delayed action. Called on spawn, restart and
        /// freeze-time start.
        /// </summary>
        public void ManageButtonsOnEnable()
        {
            cameraChangeButton.interactable = false;
            var statusBtn = gunStatus.GetComponent<Button>();
            statusBtn.interactable = false;
            this.InvokeAction(() =>
            {
                cameraChangeButton.interactable = true;
                statusBtn.interactable = true;
            }, DataManager.Instance.playerHighlightTime);
        }

        /// <summary>
        /// Rebuilds the explosive menu for a new life. All three slots are shown first, the counter
        /// is set to 0 (open position 400, menu closed), limits are reset, and CheckExplosiveCount
        /// then hides each empty slot. Example: pulse pistol limit 0 and remoter ammo 0 gives
        /// counter 2 and open position 495.
        /// </summary>
        private void SetNonLauncherIconsAndCounts()
        {
            gunPickupMenu.SetActive(false);
            pulsepistolText.transform.parent.gameObject.SetActive(true);
            remoterText.transform.parent.gameObject.SetActive(true);
            fragGranadeText.transform.parent.gameObject.SetActive(true);
            Explo_openValue = 590;
            menuOpen.gameObject.SetActive(true);
            menuClose.gameObject.SetActive(false);
            AmmoExplosiveCounter = 0;
            MainMenuManager.Instance.ResetApplicableUsageLimits();


            CheckExplosiveCount();

            pulsepistolText.text = MainMenuManager.Instance.ppApplicableUsageLimit.ToString();
            fragGranadeText.text = MainMenuManager.Instance.fragGrenadeApplicableUsageLimit.ToString();
            remoterText.text = MainMenuManager.Instance.remoterApplicableUsageLimit.ToString();

            // The medkit button is shown only with at least one medkit in stock and fewer uses
            // this life than medKitUsageLimit; it pops in with a 0.1 s scale to full size.
            if (DataManager.Instance.Gamedata.MedKit >= 1 && medKitUsageCount < DataManager.Instance.medKitUsageLimit)
            {
                LeanTween.scale(addHealthButton.gameObject, Constants.vector3One, 0.1f);
                addHealthButton.gameObject.SetActive(true);
            }
            else
            {
                addHealthButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Releases the blood-splat textures and the dead player's gun sprite that
        /// WeaponPickupCollision loaded.
        /// </summary>
        private void OnDisable()
        {
            remoterFireButton.gameObject.SetActive(false);
            bloodSplatEffect.UnloadTextures();
            bloodSplatEffect.gameObject.SetActive(false);
            MainMenuManager.Instance.UnloadResourceImage(deadPlayerGunImage);
        }


        public void OnSettingsButtonClicked()
        {
            MainMenuManager.Instance.mainMenuHeading.OnSettingButtonPressed();
            optionMenuPanel.SetActive (false);
        }

        /// <summary>
        /// Acts only when the local player's health is below medKitHealthValue. The stock must be
        /// above zero and, when medKitUsageLimitApplied is set, the uses this life must be under
        /// the limit. A successful use removes one medkit, counts the use, raises medKitUsed and
        /// drains the green overlay over 5 s.
        /// </summary>
        public void OnMedKitButtonClicked()
        {

            if (GameManager.Instance && GameManager.Instance.LocalPlayer != null && GameManager.Instance.LocalPlayer.playerHealth.Health < DataManager.Instance.medKitHealthValue)
            {
                bool available = DataManager.Instance.Gamedata.MedKit > 0;
                if (DataManager.Instance.medKitUsageLimitApplied)
                {
                    if (medKitUsageCount >= DataManager.Instance.medKitUsageLimit)
                        available = false;
                }

                if (available)
                {
                    Analytics.LogInGameItemClick("MedKit");
                    DataManager.Instance.Gamedata.MedKit--;
                    medKitUsageCount++;
                    OnMedkitUsed();
                    medkitGreen.gameObject.SetActive(true);
                    StartCoroutine(greenImageAnimation(5f));
                }
            }
        }

        /// <summary>
        /// Lowers the fill by deltaTime/time each frame, so a full overlay empties in about `time`
        /// seconds (5 s from the click). The button is then scaled to zero over 0.5 s, which hides
        /// it while leaving it active.
        /// </summary>
        IEnumerator greenImageAnimation(float time)
        {
            while (medkitGreen.fillAmount > 0)
            {
                medkitGreen.fillAmount -= Time.deltaTime / time;
                yield return null;
            }
            LeanTween.scale(addHealthButton.gameObject, Constants.vector3Zero, 0.5f);
        }

        /// <summary>
        /// Camera mode changes only while more than 6 seconds of the round remain.
        /// </summary>
        public void OnChangeCameraViewButtonClicked()
        {
            if (GameManager.Instance != null)
            {
                if(GameManager.Instance.secondsRemainingInRound > 6)
                cameraModeChangerCommand.Execute();
            }
        }

        /// <summary>
        /// Same command with no round-time check, for the tutorial.
        /// </summary>
        public void OnChangeCameraTutorial()
        {
            cameraModeChangerCommand.Execute();
        }

        public void EnableFullGamePlayControls(bool isEnable)
        {
            fullGameplayControls.SetActive(isEnable);
        }



        /// <summary>
        /// Adds to the counter rather than setting it, so it expects the counter to have been reset
        /// to 0 first, as SetNonLauncherIconsAndCounts does. The pulse pistol slot is hidden only
        /// when its usage limit is used up. The grenade and remoter slots are also hidden when
        /// their ammo in weaponUpgrader[0] or [1] is zero.
        /// </summary>
        public void CheckExplosiveCount()
        {
            if (MainMenuManager.Instance.ppApplicableUsageLimit <= 0)
            {
                AmmoExplosiveCounter++;
                pulsepistolText.transform.parent.gameObject.SetActive(false);
            }
            if (MainMenuManager.Instance.weaponUpgrader[0].ammo <= 0 || MainMenuManager.Instance.fragGrenadeApplicableUsageLimit <= 0)
            {
                AmmoExplosiveCounter++;
                fragGranadeText.transform.parent.gameObject.SetActive(false);
            }
            if (MainMenuManager.Instance.weaponUpgrader[1].ammo <= 0 || MainMenuManager.Instance.remoterApplicableUsageLimit <= 0)
            {
                AmmoExplosiveCounter++;
                remoterText.transform.parent.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Toggles the menu: opening slides to Explo_openValue with easeInBack, closing slides to
        /// 590 with easeOutBack, each in 0.5 s. The open and close icons and _explosive are swapped
        /// only when the slide ends.
        /// </summary>
        public void ExplosiveMenuOpen()
        {
            if (!_explosive)
                LeanTween.moveLocalX(explosiveMenu, Explo_openValue, .5f).setEase(LeanTweenType.easeInBack).setOnComplete(() => {
                    menuOpen.gameObject.SetActive(false);
                    menuClose.gameObject.SetActive(true);
                    _explosive = true;
                });
            else
                LeanTween.moveLocalX(explosiveMenu, 590, .5f).setEase(LeanTweenType.easeOutBack).setOnComplete(() =>
                {
                    menuOpen.gameObject.SetActive(true);
                    menuClose.gameObject.SetActive(false);
                    _explosive = false;
                });
        }

        /// <summary>
        /// Closes the explosive menu after every weapon choice so the slot list is not left open
        /// over the play area.
        /// </summary>
        public void NonLauncherWeaponButtonClicked(string weaponName)
        {

            OnNonLauncherWeaponRequested(weaponName);
            Analytics.LogInGameItemClick(weaponName);
            CloseExplosiveMenu();
        }

        public void ButtonClicked(string name)
        {
            DebugHelper.Log(name + " : is clicked");
        }

        /// <summary>
        /// Hides the HUD as on death, then resets usage limits and rebuilds the explosive slots and
        /// counts for the next round.
        /// </summary>
        public void OnRoundLimitReachedAndRoundCompleted()
        {
            OnLocalPlayerDied ();
            MainMenuManager.Instance.ResetUsageLimits ();
            SetNonLauncherIconsAndCounts ();
        }

        public void OnEventBeforeRestartAfterRoundLimitReached()
        {

        }

        /// <summary>
        /// Deactivating the HUD's own GameObject triggers OnDisable; the minimap is hidden with it.
        /// </summary>
        public void OnLocalPlayerDied()
        {
            EnableUIOnLocalPlayerDied(false);
        }

        /// <summary>
        /// Shows the HUD again (running OnEnable), clears this life's medkit count and briefly
        /// locks the camera and status buttons.
        /// </summary>
        public void OnGameRestart()
        {
            EnableUIOnLocalPlayerDied(true);
            medKitUsageCount = 0;
            ManageButtonsOnEnable();
        }

        public void OnLocalPlayerSpawned()
        {
            EnableUIOnLocalPlayerDied(true);
            medKitUsageCount = 0;
            ManageButtonsOnEnable();
        }

        public void OnFreezeTimeStart()
        {
            ManageButtonsOnEnable();

        }


        public void UpdateMissionCreditsText(int amount)
        {
            missionCreditText.text = amount.ToString();
        }


        /// <summary>
        /// Delegates to the respawn panel, which calls completionAction when it finishes.
        /// </summary>
        public void EnableRespawningUI(Action completionAction, bool respawnable)
        {
            respawningUiPanel.EnableInUi(true, respawnable, completionAction);
        }

        /// <summary>
        /// Killing the coroutine here skips the endAction given to StartRoundTimeCountDown, which
        /// runs only when time actually runs out.
        /// </summary>
        public void StopRoundTimeCountDown()
        {
            Timing.KillCoroutines(_roundTimeCoroutine);
            StopRoundTimeTextColorBlinker();
            roundTimeCountDowntext.gameObject.SetActive(false);
        }

        /// <summary>
        /// Fractional seconds are dropped, for example 90.7 becomes a 90-second countdown.
        /// </summary>
        public void StartRoundTimeCountDown(float timeInSeconds, Action endAction = null)
        {
            
            _roundTimeCoroutine = Timing.RunCoroutine(RoundTimeCountDownCoroutine((int)timeInSeconds, endAction));
        }

        public void UpdateRoundtime(TimeSpan time)
        {
            if (OnUpdateRoundTime != null)
                OnUpdateRoundTime(time);
        }

        /// <summary>
        /// Uses wall-clock DateTime.Now against a fixed target, so a slow frame does not slow the
        /// countdown. Each second the remaining time is turned into whole seconds, dropping
        /// milliseconds: 1:05.8 left gives 65. The text is shown only when turnOnRoundTimeText is
        /// set, but its colour is reset to white either way.
        /// </summary>
        private IEnumerator<float> RoundTimeCountDownCoroutine(int seconds, Action endAction = null)
        {
            var roundStartTime = DateTime.Now;
            var targetTime = roundStartTime.AddSeconds(seconds);
            if (turnOnRoundTimeText)
            {
                roundTimeCountDowntext.gameObject.SetActive(true);
            }
            roundTimeCountDowntext.color = Color.white;
            
            while (DateTime.Now < targetTime)
            {
                remainingTime = targetTime - DateTime.Now;
                SetRoundTimeCountDownText(remainingTime.Hours * 60 * 60 + remainingTime.Minutes * 60 + remainingTime.Seconds);
                UpdateRoundtime(remainingTime);
                yield return Timing.WaitForSeconds(1);
            }
            // On expiry the text is hidden, the red blink stopped and remainingTime zeroed before
            // endAction runs, so endAction sees a clean state.
            roundTimeCountDowntext.gameObject.SetActive(false);
            StopRoundTimeTextColorBlinker();
            remainingTime = new TimeSpan(0, 0, 0);
            if (endAction != null)
                endAction();
        }

        public void EnableFreezeTimeCountDownText(bool isEnable)
        {
            freezeTimeCountDownText.gameObject.SetActive(isEnable);
        }

        /// <summary>
        /// UIManager runs the countdown, calling SetFreezeTimeCountDownText with each value and
        /// hiding the text when it completes.
        /// </summary>
        public void StartFreezeTimeCountDown(float time)
        {
            EnableFreezeTimeCountDownText(true);
            UIManager.Instance.StartCountDown(time, SetFreezeTimeCountDownText, () =>
            {
                freezeTimeCountDownText.gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// The number is updated at once while the bar only gets a new target and eases toward it
        /// in Update. With showDamage the blood splat image is picked from the rounded current
        /// health.
        /// </summary>
        public void ShowHealth(bool showDamage)
        {
            if (GameManager.Instance != null && GameManager.Instance.LocalPlayer != null)
            {
                if (showDamage)
                {
                    bloodSplatEffect.gameObject.SetActive(true);
                    bloodSplatEffect.SetBloodSplatImage(Utility.RoundToNearestInt(GameManager.Instance.LocalPlayer.playerHealth.Health));
                }

                healthValues.text = Utility.RoundToNearestInt(GameManager.Instance.LocalPlayer.playerHealth.Health).ToString();
                _targetHealth = GameManager.Instance.LocalPlayer.playerHealth.Health;
                _healthModified = true;

            }


        }



        /// <summary>
        /// Armour is shown only when the pro pack is purchased or activated. Otherwise the text
        /// reads "00" and the bar is emptied at once. For pro-pack players the text changes at once
        /// and the bar eases in Update.
        /// </summary>
        public void ShowKevlarHealth()
        {
            if (DataManager.Instance.Gamedata.playerProfile.hasPropackPurchased || DataManager.Instance.Gamedata.playerProfile.hasProPackActivated)
            {
                if (GameManager.Instance && GameManager.Instance.LocalPlayer != null)
                {
                    kevlarHealthValue.text = Utility.RoundToNearestInt(GameManager.Instance.LocalPlayer.playerHealth.KevlarHealth).ToString();
                    _targetKevlarHealth = GameManager.Instance.LocalPlayer.playerHealth.KevlarHealth;
                    return;
                }
            }
            kevlarHealthValue.text = "00";
            armourFill.fillAmount = 0;
        }

        private float _targetHealth;
        private float _targetKevlarHealth;
        private bool _healthModified;
        private bool _kevlarHealthModified;
        private int intHealth;
        /// <summary>
        /// Kills any running notification blink before starting the new one, so only the latest
        /// text blinks. It runs in the LateUpdate segment, by default 3 blinks of 1 s each.
        /// </summary>
        public void ShowNotificationBlink(string text, float timeForSingleBlink = 1f, int noOfBlinks = 3)
        {
            DebugHelper.Log("Starting Notification blink : " + text);
            notificationText.text = text;
            Timing.KillCoroutines(_blinkTextCoroutine);
            _blinkTextCoroutine = Timing.RunCoroutine(Utility.BlinkText(notificationText, timeForSingleBlink, noOfBlinks), Segment.LateUpdate);
        }

        /// <summary>
        /// The null check also covers a destroyed Text, which Unity compares equal to null.
        /// </summary>
        public void StopNotificationText()
        {
            if (notificationText != null)
            {
                DebugHelper.Log("Stopping notification blink : " + notificationText.text);
                Timing.KillCoroutines(_blinkTextCoroutine);
                notificationText.gameObject.SetActive(false);
            }
        }

        public void EnablePlayerControls(bool isEnable)
        {
            rotationTouchpad.gameObject.SetActive(isEnable);
            movementJoystick.gameObject.SetActive(isEnable);
        }



        /// <summary>
        /// Starts a white-to-red colour cycle of 1 s on the round timer, only if one is not already
        /// running.
        /// </summary>
        public void StartRoundTimeTextColorBlinker()
        {
            if (!isRoundTimeTextBlinking)
            {
                isRoundTimeTextBlinking = true;
                roundTimeTextColorBlinker = StartBlinkColorOfText(roundTimeCountDowntext, Color.white, Color.red, 1);
            }
        }

        /// <summary>
        /// Clears the guard so the next round's countdown can start blinking again.
        /// </summary>
        public void StopRoundTimeTextColorBlinker()
        {
            Timing.KillCoroutines(roundTimeTextColorBlinker);
            isRoundTimeTextBlinking = false;
        }

        /// <summary>
        /// Stops the round countdown without running its endAction and resets weapon usage limits.
        /// </summary>
        public void OnPlayerDisconnecting()
        {
            DebugHelper.Log("player disconnecting called");
            StopRoundTimeCountDown();
            MainMenuManager.Instance.ResetUsageLimits();
        }

        /// <summary>
        /// Closes only through the toggle and only when _explosive is true, so a call made during
        /// the opening slide does nothing.
        /// </summary>
        public void CloseExplosiveMenu()
        {
            if (_explosive)
            {
                ExplosiveMenuOpen();
            }
        }



        /// <summary>
        /// Pulses the RectTransform's scale between from and to; the returned handle is the only
        /// way to stop it, through StopObjectScaling.
        /// </summary>
        public CoroutineHandle ScalingsObject(RectTransform Object, Vector2 from, Vector2 to, float timeForOneCycle = 1f, LeanTweenType tweenType = LeanTweenType.easeOutQuad)
        {
            return Timing.RunCoroutine(Utility.ScaleRectTransform(Object, from, to, timeForOneCycle, tweenType), Segment.LateUpdate);
        }

        public void StopObjectScaling(CoroutineHandle objectScaling)
        {
            Timing.KillCoroutines(objectScaling);
        }

        /// <summary>
        /// Returns the handle so the caller can stop this blink with StopBlinkText.
        /// </summary>
        public CoroutineHandle BlinkText(Text text, float timeForSingleBlink = 1f, int noOfBlinks = 0)
        {
            return Timing.RunCoroutine(Utility.BlinkText(text, timeForSingleBlink, noOfBlinks), Segment.LateUpdate);
        }

        public void StopBlinkText(CoroutineHandle textblinkers)
        {
            Timing.KillCoroutines(textblinkers);
        }

        /// <summary>
        /// Shows or hides the pickup prompt and the pro-pack badge. With propack the badge pulses
        /// between scale 1 and 1.1, and the name text blinks while the menu is shown. Old pulses
        /// and blinks are killed before new ones start. A null name, gunName or action keeps the
        /// earlier value, which lets PickupGun hide the prompt without wiping it. The gun sprite is
        /// loaded from "GunImage/" plus gunName.
        /// </summary>
        public void WeaponPickupCollision(bool menu, string name, string gunName, Action action, bool propack = false)
        {
            gunPickupMenu.SetActive(menu);
            if(notActivePropack)
            notActivePropack.gameObject.SetActive(propack);
            if (propack)
            {
                StopObjectScaling(_scalingObject);
                _scalingObject = ScalingsObject(notActivePropack.rectTransform, Vector2.one, Vector2.one * 1.1f);
            }
            else
            {
                StopObjectScaling(_scalingObject);
            }
            if (menu)
            {
                StopBlinkText(_blinkPickupText);
                _blinkPickupText = BlinkText(deadPlayerNameText);
            }
            else
            {
                StopBlinkText(_blinkPickupText);
            }
            if (name != null)
            {
                deadPlayerNameText.text = string.Empty + name;
            }
            if (gunName != null)
            {
                MainMenuManager.Instance.LoadSprite(deadPlayerGunImage, "GunImage/" + gunName);
            }
            if (action != null)
            {
                gunPickup = action;
            }
        }

		/// <summary>
		/// Runs the stored pickup action once and clears it, then hides the prompt and stops its
		/// pulse and blink.
		/// </summary>
		public void PickupGun()
		{
			if (gunPickup != null)
			{
				gunPickup();
				gunPickup = null;
			}
			WeaponPickupCollision (false, null, null, null,false);
		}

		/// <summary>
		/// The panel is activated when the slide to Y 30 starts, so it is visible while moving in.
		/// </summary>
		public void WaitingForOtherEnable()
		{
			LeanTween.moveLocalY (waitingForOther, 30, .5f).setEase (LeanTweenType.easeOutQuad).setOnStart (()=>{
				waitingForOther.SetActive(true);
			});
		}

		/// <summary>
		/// Deactivated only after the slide to Y 75 ends, so it stays visible while moving out.
		/// </summary>
		public void WaitingForOtherDisable()
		{
			LeanTween.moveLocalY (waitingForOther, 75, .5f).setEase (LeanTweenType.easeOutQuad).setOnComplete(()=>{
				waitingForOther.SetActive(false);
			});
		}

		/// <summary>
		/// Sets the busy flag, then slides the toast to Y 0. Title, upper-cased name and the icon
		/// from path plus Name are filled in when the slide starts. 2.5 s after it arrives the
		/// toast closes itself.
		/// </summary>
		public void AchivementOpenNotification(string Name, string path = "Achievement/", string title = "ACHIEVEMENT UNLOCKED")
		{
            _achievementnotification = true;
			LeanTween.moveLocalY (achivementNotification, 0, .5f).setEase (LeanTweenType.easeOutQuad).setOnStart (()=>{
				achievementTitle.text = title;
                achievementName.text =  Name.ToUpper();
				MainMenuManager.Instance.LoadSprite (achievementIcon, path + Name);

				achivementNotification.SetActive(true);}).setOnComplete (()=>{
					this.InvokeAction(AchivementCloseNotification,2.5f);
				});
		}

        /// <summary>
        /// After sliding out the icon is unloaded and the toast hidden; the next queued name, if
        /// any, is then shown and removed. Example: queue [A, B] shows A and leaves [B]. The busy
        /// flag is cleared once the queue is empty, which happens right after the last name is
        /// taken, while that toast is still showing.
        /// </summary>
        public void AchivementCloseNotification()
        {
            LeanTween.moveLocalY(achivementNotification, 75, .5f).setEase(LeanTweenType.easeOutQuad).setOnComplete(()=>{
                MainMenuManager.Instance.UnloadResourceImage(achievementIcon);
                achivementNotification.SetActive(false);
                if (achivementNames.Count >= 1)
                {
                    AchivementOpenNotification(achivementNames[0]);
                     achivementNames.RemoveAt(0);
                }
                if(achivementNames.Count == 0)
                {
                    _achievementnotification = false;
                }
			});
        }

        #endregion

        #region Private_Implementation

        /// <summary>
        /// Runs from OnEnable so every life starts with centred joysticks and a closed explosive
        /// menu.
        /// </summary>
        private void ResetUIElementsPositions()
        {
            ResetJoystickPositions();
            CloseExplosiveMenu();
        }

        private void ResetJoystickPositions()
        {
            movementJoystick.ResetPositions();
            rotationTouchpad.ResetPositions();
        }

        private void EnableUIOnLocalPlayerDied(bool isEnable)
        {
            gameObject.SetActive(isEnable);
            if (GameManager.Instance)
            {
                GameManager.Instance.minimap.EnableMinimap(isEnable);
            }
        }

        /// <summary>
        /// Formats the freeze countdown with Utility.SetTimeInText.
        /// </summary>
        private void SetFreezeTimeCountDownText(float value)
        {
            Utility.SetTimeInText(value, freezeTimeCountDownText);
        }

        /// <summary>
        /// Passed as a callback to Utility.SetTimeInText with the minutes and seconds left; at 0
        /// minutes and 30 seconds or less the timer starts blinking red.
        /// </summary>
        private void CheckRoundTimer(int minutes, int seconds)
        {
            if (minutes == 0 && seconds <= 30)
            {

                StartRoundTimeTextColorBlinker();
            }
        }

        private void SetRoundTimeCountDownText(int value)
        {
            Utility.SetTimeInText(value, roundTimeCountDowntext, CheckRoundTimer);
        }

        /// <summary>
        /// Maps health on a 0–100 scale to the bar, for example 75 gives a fill of 0.75.
        /// </summary>
        private void SetAnimatedHealthValueToText(float value)
        {
            healthValues.text = Utility.RoundToNearestInt(value) + string.Empty;
            healthFill.fillAmount = value / 100;
        }

        private void SetAnimatedKevlarHealthValueToText(float value)
        {
            kevlarHealthValue.text = Utility.RoundToNearestInt(value) + string.Empty;
            armourFill.fillAmount = value / 100;
        }

        private CoroutineHandle StartBlinkColorOfText(Text textView, Color fromColor, Color toColor, float cycleTime)
        {
            return Timing.RunCoroutine(Utility.BlinkColorOfText(textView, fromColor, toColor, cycleTime));
        }

        /// <summary>
        /// Each frame both bars ease toward target/100 through FastImplementations.Lerp with factor
        /// Time.deltaTime × healthAnimationSpeed. The health easing stops only once the fill
        /// reaches 1, that is at full health. The armour bar eases every frame for pro-pack
        /// players, with no flag.
        /// </summary>
        private void Update()
        {
            if (_healthModified)
            {
                healthFill.fillAmount = FastImplementations.Lerp(healthFill.fillAmount, _targetHealth*0.01f, Time.deltaTime * healthAnimationSpeed);
                if (healthFill.fillAmount >= 1)
                    _healthModified = false;
            }
            if ( DataManager.Instance.Gamedata.playerProfile.hasProPackActivated || DataManager.Instance.Gamedata.playerProfile.hasPropackPurchased)
            {
                armourFill.fillAmount = FastImplementations.Lerp(armourFill.fillAmount, _targetKevlarHealth*0.01f, Time.deltaTime * healthAnimationSpeed);
            }
        }

        /// <summary>
        /// Puts the default button set back (reload and aim on, flamethrower fire off, camera
        /// change shown) for the next match.
        /// </summary>
        public void OnDisconnected()
        {
            reloadButton.gameObject.SetActive(true);
            flamethrowerFireButton.gameObject.SetActive(false);
            aimButton.gameObject.SetActive(true);
            EnableCameraChangeButton(true);
        }

        /// <summary>
        /// A trial session shows the loading screen, then loads the "Mainmenu" scene and stops the
        /// countdown. A normal match closes the respawn panel, stops the countdown, resets limits
        /// and goes back through the back-button handler. It then stops the scoreboard's restart
        /// countdown, records the current scene name and listens for the next scene load.
        /// </summary>
        public void OnDisconnectButton()
        {
            OnDisconnected();
            if (MainMenuManager.Instance.gunSelectPanel.takeTrailScreenOn)
            {
                DebugHelper.Log("Returning from Take trial scene");
                StartScreenUIManager.Instance.EnableLoadingScreen(true, null, 0.5f, 0.5f, () =>
                {
                    SceneManager.LoadScene("Mainmenu");
                    StopRoundTimeCountDown();
                }, -1);
                MainMenuManager.Instance.gunSelectPanel.takeTrailScreenOn = false;
                optionMenuPanel.SetActive(false);
            }
            else
            {
                respawningUiPanel.OnDisconnectButton();
                OnPlayerDisconnecting();
                DebugHelper.Log("Returning from gameplay : " + MainMenuManager.Instance.backButtonDelegate);
                MainMenuManager.Instance.BackButtonPressed(false, true);
                DebugHelper.Log("Restart CountDown Stoping from ingameplay disconnect");
                MainMenuManager.Instance.scoreboardPanel.StopRestartCountDown();
                optionMenuPanel.SetActive(false);
                _gameScene = SceneManager.GetActiveScene().name;
                SceneManager.sceneLoaded += NewSceneLoaded;
            }
        }

        /// <summary>
        /// Unsubscribes first so it runs only for the first scene loaded after leaving. An
        /// interstitial ad is shown only when the active scene differs from the match scene and
        /// AdOnExit is 1.
        /// </summary>
        void NewSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            
            SceneManager.sceneLoaded -= NewSceneLoaded;
            if (_gameScene != SceneManager.GetActiveScene().name && UpdateChecker.Instance.AdOnExit == 1)
            {
                HeyzapAdManager.Instance.ViewInterstitialAd();
            }
        } 

        #endregion
    }
}
