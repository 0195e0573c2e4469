/*
 * Runs the scripted tutorial match. Start spawns four AI bots, hooks their deaths, hides the
 * player and opens the loading screen with the cinematic; CinematicEffectCompleted then reveals
 * and arms everyone and enters case 1. TutorialSwitchCash is the step machine: each case swaps
 * tutorialSteps groups, toggles joysticks, circles and buttons, and may retarget the arrow. Cases
 * come from TutorialManager aim callbacks, TutorialColliders, PickupGun and the death handlers.
 * LateUpdate keeps the arrow over whatever temp holds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Ixnenor.MazeMilitia.Gameplaycode;
using CnControls;
using static Ixnenor.MazeMilitia.Gameplaycode.FastImplementations;
using MovementEffects;
namespace torrelio.ui.mazemilitia
{
	/// <summary>
	/// Description - This class manages Tutorial GamePlay
	/// </summary>

	public class TutorialGamePlay: MonoBehaviour
	{
		#region all fileds
		
		#region public Variables
		[Header("Joystick")]
		public SensitiveJoystick movementJoystick;
		public TouchpadWithJoystickControls rotationJoystick;

		[Space(4f)]

		[Header("Player")]
		public OfflinePlayerSetup playerOflinePlayerSetup;

		[Header("UI_Elements")]
		public Image grenadeBtn;
		public Button cameraSwitchBtn;
		public RectTransform canvasRectTransform;
		public GameObject gunPickupMenu;
		public Image deadPlayerGunImage;
		public Text deadPlayerNameText;

		/// <summary>
		/// Filled in Start with four bots whose Mediator.Id values are 1 to 4. Order matters,
		/// because each index has its own death handler and tutorial role.
		/// </summary>
		public List<PlayerManager> targetPlayer = new List<PlayerManager>();
		public Transform[] enemySpawnPoint;
		/// <summary>
		/// Indexed 0 to 11, so at least twelve groups are needed; case n fades in group n-1 for n
		/// from 1 to 11, and group 11 appears when targetPlayer[2] dies.
		/// </summary>
		public CanvasGroup[] tutorialSteps;

		public SpriteRenderer circle1;
		public SpriteRenderer circle2;
		public SpriteRenderer circle3;
		public SpriteRenderer circle4;
		public RectTransform targetPlayerArrow;
		public RectTransform targetPlayerOffScreenArrowLeft;
		public RectTransform targetPlayerOffScreenArrowRight;

        public GameObject tutorial2xButtonScreen;
        #endregion

        #region private variables
        /// <summary>
        /// Stored by WeaponPickupCollision and run once by PickupGun; case 7 fills it with the AKM
        /// purchase.
        /// </summary>
        System.Action gunPickup;
        PlayerManager _playerManager = null;

        /// <summary>
        /// once, once1 and step6 make cases 2, 4 and 6 act only on their first call. once1 starts
        /// true and is cleared, while the other two start false and are set.
        /// </summary>
        bool once1 = true;

        RectTransform tutorial2xScreen;

        Vector3 _targetPosition3D;
		Vector2 _targetAnchorPosition;
		/// <summary>
		/// The transform the arrow tracks. LateUpdate does nothing while it is null, so code that
		/// clears it also hides the arrows itself.
		/// </summary>
		[SerializeField]
		Transform temp;

        bool once = false;
        bool step6 = false;

		#region cinematic

		public GameObject cinematicPlayerObject;
		public TutorialCinematicCamera cinematicCamera;

        #endregion

        #region tutorial ui
        public CanvasGroup minimap;
        public CanvasGroup tutorialUI;
        #endregion

        /// <summary>
        /// A third of Screen.width, measured once in Start; LateUpdate compares the arrow's
        /// anchored x with it on either side.
        /// </summary>
        float screenWidth;
        #endregion

        #endregion

        #region Unity Callbacks

        /// <summary>
        /// Bots and death hooks are set up before the one-second wait. The player is read from
        /// playerOflinePlayerSetup only after that wait, then hidden until the cinematic ends.
        /// </summary>
        private IEnumerator Start()
        {
			screenWidth = Screen.width / 3f;
			for(int i = 0; i < 4; i++)
			{
				targetPlayer.Add(Instantiate(PrefabManager.Instance.GetAIPlayerPrefab(), enemySpawnPoint[i].position, enemySpawnPoint[i].rotation).GetComponent<PlayerManager>());
				targetPlayer[i].playerId.Mediator.Id = i + 1;
			}

			targetPlayer[0].playerDied += PeloPlayerMariGayo;
            targetPlayer[1].playerDied += BijoPlayerMariGayo;
            targetPlayer[2].playerDied += TrijoPlayerMariGayo;
            targetPlayer[3].playerDied += ChothoPlayerMariGayo;

            yield return new WaitForSeconds(1f);

            _playerManager = playerOflinePlayerSetup.player;
            _playerManager.gameethaydamagenailevanu = true;
            playerOflinePlayerSetup.player.gameObject.SetActive(false);
            StartScreenUIManager.Instance.EnableLoadingScreen(false, PlayCinematicCameraAudio, 1f, 1f, cinematicCamera.StartMethod);

        }
        void PlayCinematicCameraAudio()
        {
            AudioManager.Instance.PlayMusic("Game Play Live Music");
        }
        void OnEnable()
        {
            gunPickupMenu.SetActive(false);
        }

        /// <summary>
        /// Places the arrow 3 units above temp in canvas space. If its anchored x is beyond
        /// screenWidth on either side, or the target is more than 120 degrees off the player's
        /// forward around the up axis, the left or right edge arrow is shown instead, chosen by the
        /// angle's sign. Example: a screen 1920 wide gives a limit of 640, so x = 700 switches to
        /// an edge arrow.
        /// </summary>
        void LateUpdate()
        {
            if (temp != null)
            {
                _targetPosition3D = temp.position;
                _targetPosition3D.y += 3f;
                _targetAnchorPosition = Utility.WorldToCanvasPosition(canvasRectTransform,
                    _playerManager.weaponManager.laserBeam.raycastCamera, _targetPosition3D);

                targetPlayerArrow.anchoredPosition = _targetAnchorPosition;

                float angle = Utility.AngleAroundAxis(_playerManager.transform.forward,
                    temp.position - _playerManager.transform.position, Constants.vector3Up);

                if (Abs(_targetAnchorPosition.x) > screenWidth || Abs(angle) > 120f)
                {
                    targetPlayerArrow.gameObject.SetActive(false);
                    targetPlayerOffScreenArrowLeft.gameObject.SetActive(angle < 0f);
                    targetPlayerOffScreenArrowRight.gameObject.SetActive(angle > 0f);
                }
                else
                {
                    targetPlayerArrow.gameObject.SetActive(true);
                    targetPlayerOffScreenArrowLeft.gameObject.SetActive(false);
                    targetPlayerOffScreenArrowRight.gameObject.SetActive(false);
                }
            }
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Death handlers for targetPlayer[0] to [3]. The first two advance to cases 3 and 5. The
        /// third swaps group 10 for 11 directly and points the arrow at the last bot. The fourth
        /// enters case 13 through InvokeAction with 2. Each stops tracking and hides all three
        /// arrows.
        /// </summary>
        private void PeloPlayerMariGayo()
        {
            TutorialSwitchCash(3);
            // AutoFireOn is turned off here and in case 1, and on again in case 2 and after
            // FireFromLastPlayer; the check skips this when no GameManager exists.
            if (GameManager.Instance)
                GameManager.Instance.AutoFireOn = false;
            temp = null;

			targetPlayerArrow.gameObject.SetActive(false);
			targetPlayerOffScreenArrowLeft.gameObject.SetActive(false);
			targetPlayerOffScreenArrowRight.gameObject.SetActive(false);
        }
        private void BijoPlayerMariGayo()
        {
            TutorialSwitchCash(5);
            temp = null;
            targetPlayerArrow.gameObject.SetActive(false);
            targetPlayerOffScreenArrowLeft.gameObject.SetActive(false);
            targetPlayerOffScreenArrowRight.gameObject.SetActive(false);
        }
        private void TrijoPlayerMariGayo()
        {
            Utility.FadeOutUiGroup(tutorialSteps[10], 0.5f);
            Utility.FadeInUiGroup(tutorialSteps[11], 0.5f);
            temp = null;
            targetPlayerArrow.gameObject.SetActive(false);
            targetPlayerOffScreenArrowLeft.gameObject.SetActive(false);
            targetPlayerOffScreenArrowRight.gameObject.SetActive(false);
            circle4.gameObject.SetActive(false);
            
            GetArrowPositionPoint(targetPlayer[3].transform);
        }
        private void ChothoPlayerMariGayo()
        {
            this.InvokeAction(() => 
            {
                TutorialSwitchCash(13);
            }, 2f);
            temp = null;
            
            targetPlayerArrow.gameObject.SetActive(false);
            targetPlayerOffScreenArrowLeft.gameObject.SetActive(false);
            targetPlayerOffScreenArrowRight.gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows the arrow, stores the transform for LateUpdate and positions the arrow at once. It
        /// reads the player's laser-beam raycastCamera, so _playerManager must already be set by
        /// Start.
        /// </summary>
        void GetArrowPositionPoint(Transform transformTemp)
        {
            targetPlayerArrow.gameObject.SetActive(true);
            temp = transformTemp;
            _targetPosition3D = temp.position;
            _targetPosition3D.y += 3f;
            _targetAnchorPosition = Utility.WorldToCanvasPosition(canvasRectTransform,
                _playerManager.weaponManager.laserBeam.raycastCamera, _targetPosition3D);

            targetPlayerArrow.anchoredPosition = _targetAnchorPosition;
        }
        /// <summary>
        /// Writes fixed scoreboard figures before case 13 opens it: one death per bot, plus one
        /// kill for targetPlayer[3].
        /// </summary>
        void MethodSetKillValue()
        {
            targetPlayer[0].playerMissionProgress.NoOfDeaths = 1;
            targetPlayer[1].playerMissionProgress.NoOfDeaths = 1;
            targetPlayer[2].playerMissionProgress.NoOfDeaths = 1;
            targetPlayer[3].playerMissionProgress.NoOfDeaths = 1;
            targetPlayer[3].playerMissionProgress.NoOfKills = 1;
        }
        #endregion

        #region public methods
        /// <summary>
        /// Inside the fade, destroys the cinematic objects, enables the player with an HK45, gives
        /// every bot an AKM and names the player "You". After 1.3 through InvokeAction, the
        /// tutorial UI and minimap fade in and case 1 starts.
        /// </summary>
        public void CinematicEffectCompleted()
        {
            ScreenFader.Instance.StartFadeInOut(0.5f, 2f, null, () =>
            {
                Destroy(cinematicPlayerObject);
                Destroy(cinematicCamera.gameObject);
                playerOflinePlayerSetup.player.gameObject.SetActive(true);
                playerOflinePlayerSetup.player.weaponManager.OnWeaponRequested("HK45");
                for(int i = 0; i < targetPlayer.Count; i ++)
                {
                    targetPlayer[i].weaponManager.OnWeaponRequested("AKM");
                }

                playerOflinePlayerSetup.player.playerId.SetReceivedPlayerName("You");
                this.InvokeAction(() =>
                {
                    Utility.FadeInUiGroup(tutorialUI, 0.5f);
                    Utility.FadeInUiGroup(minimap, 0.5f);
                    TutorialSwitchCash(1);
                }, 1.3f);
            });
        }
        public void IsEnableGrenadeButton(bool isEnable=false)
        {
            grenadeBtn.gameObject.SetActive(isEnable);
        }
        public void IsEnableInterectCameraButton(bool isEnable = false, bool isInterctable = false)
        {
            cameraSwitchBtn.gameObject.SetActive(isEnable);
            cameraSwitchBtn.transform.parent.gameObject.SetActive(isEnable);
            cameraSwitchBtn.interactable = isInterctable;
        }
        /// <summary>
        /// Each argument is applied only when not null, so a null action leaves an earlier
        /// gunPickup in place, while the empty-string defaults still pass through to the name text
        /// and LoadSprite.
        /// </summary>
        public void WeaponPickupCollision(bool menu = false, string name = "", string gunName = "", System.Action action = null)
        {
            gunPickupMenu.SetActive(menu);

            if (name != null)
                deadPlayerNameText.text = "" + name;
            if(gunName != null)
                MainMenuManager.Instance.LoadSprite(deadPlayerGunImage, "GunImage/" + gunName);
            if (action != null)
                gunPickup = action;
        }
        /// <summary>
        /// Runs the stored action once and clears it, so a second tap does nothing, then advances
        /// to case 8. The menu is closed either way by the argument-free call.
        /// </summary>
        public void PickupGun()
        {
            if (gunPickup != null)
            {
                gunPickup();
                gunPickup = null;
                TutorialSwitchCash(8);
            }
            WeaponPickupCollision();
        }
        #endregion
        #region callbacks
        /// <summary>
        /// Buys ammoToPurchase FragGrenade ammo; the count is reset to defaultAmmo when the 2x
        /// claim flow finishes.
        /// </summary>
        public void OnGrenadeButtonClick()
        {
            string gunName = "FragGrenade";
            AmmoParameters ammoParameters = WeaponUpgradeDataHolder.Instance.GetWeaponUpgradeDataOf(gunName).ammoParameters;
            MainMenuManager.Instance.OnWeaponAmmoPurchased(gunName, ammoParameters.ammoToPurchase);
        }
        public void OnClickCameraChangeButton()
        {
            MainMenuManager.Instance.inGamePlayui.OnChangeCameraTutorial();
        }
        #endregion

        #region public static methods
        public void TutorialSwitchCash(int cashNo)
        {
            switch (cashNo)
            {
                case 1:
                    if (GameManager.Instance)
                        GameManager.Instance.AutoFireOn = false;
                    rotationJoystick.gameObject.SetActive(true);
                    // gameethaydamagenailevanu is set on targetPlayer[1] here and cleared in case
                    // 3, which follows the death of targetPlayer[0].
                    targetPlayer[1].gameethaydamagenailevanu = true;
                    Utility.FadeInUiGroup(tutorialSteps[0], 0.5f);
                    break;
                case 2:
                    if (!once)
                    {
                        if (GameManager.Instance)
                            GameManager.Instance.AutoFireOn = true;
                        Utility.FadeOutUiGroup(tutorialSteps[0], 0.5f);
                        Utility.FadeInUiGroup(tutorialSteps[1], 0.5f);
						GetArrowPositionPoint(targetPlayer[0].transform);
						once = true;
                    }
                    break;
                case 3:
                    Utility.FadeOutUiGroup(tutorialSteps[1], 0.5f);
                    Utility.FadeInUiGroup(tutorialSteps[2], 0.5f);
                    targetPlayer[1].gameethaydamagenailevanu = false;
                    break;
                case 4:
                    if (once1)
                    {
                        IsEnableGrenadeButton(true);
                        Utility.FadeOutUiGroup(tutorialSteps[2], 0.5f);
                        Utility.FadeInUiGroup(tutorialSteps[3], 0.5f);
						GetArrowPositionPoint(targetPlayer[1].transform);
						once1 = false;
                    }
                    break;
                case 5:
                    IsEnableGrenadeButton();
                    circle1.gameObject.SetActive(true);
                    movementJoystick.gameObject.SetActive(true);
                    Utility.FadeOutUiGroup(tutorialSteps[3], 0.5f);
                    Utility.FadeInUiGroup(tutorialSteps[4], 0.5f);
					break;
				case 6:
                    if (!step6)
                    {
                        step6 = true;
                        GetArrowPositionPoint(circle1.transform);
                        Utility.FadeOutUiGroup(tutorialSteps[4], 0.5f);
                        Utility.FadeInUiGroup(tutorialSteps[5], 0.5f);
                    }
					break;
				case 7:
                    Utility.FadeOutUiGroup(tutorialSteps[5], 0.5f);
                    Utility.FadeInUiGroup(tutorialSteps[6], 0.5f);

					temp = null;
					targetPlayerArrow.gameObject.SetActive(false);
					targetPlayerOffScreenArrowLeft.gameObject.SetActive(false);
					targetPlayerOffScreenArrowRight.gameObject.SetActive(false);

					rotationJoystick.enabled = false;
                    movementJoystick.enabled = false;


                    circle1.gameObject.SetActive(false);

                    // Joysticks stay disabled while the menu offers a "Bot" AKM; the stored action
                    // buys the AKM and updates gunStatus when PickupGun runs it.
                    WeaponPickupCollision(true, "Bot", "AKM", () => 
                    {
                        WeaponUpgradeData weaponUpgradeData =
                                            WeaponUpgradeDataHolder.Instance.GetWeaponUpgradeDataOf("AKM");
                        MainMenuManager.Instance.inGameRespawn.OnInGameGunPurchased();
                        MainMenuManager.Instance.inGamePlayui.gunStatus.InGameWeaponPurchased("AKM",
                                                                               weaponUpgradeData.weaponCategory);
                    });

                    break;
				case 8:
					rotationJoystick.enabled = true;
					movementJoystick.enabled = true;
					Utility.FadeOutUiGroup(tutorialSteps[6], 0.5f);
					Utility.FadeInUiGroup(tutorialSteps[7], 0.5f);
					circle2.gameObject.SetActive(true);
					GetArrowPositionPoint(circle2.transform);
					break;
				case 9:
                    Utility.FadeOutUiGroup(tutorialSteps[7], 0.5f);
                    Utility.FadeInUiGroup(tutorialSteps[8], 0.5f);
					rotationJoystick.enabled = false;
					movementJoystick.enabled = false;
					IsEnableInterectCameraButton(true, true);
                    temp = null;
                    targetPlayerArrow.gameObject.SetActive(false);
					targetPlayerOffScreenArrowLeft.gameObject.SetActive(false);
					targetPlayerOffScreenArrowRight.gameObject.SetActive(false);

					circle2.gameObject.SetActive(false);
					break;
				case 10:
                    Utility.FadeOutUiGroup(tutorialSteps[8], 0.5f);
                    Utility.FadeInUiGroup(tutorialSteps[9], 0.5f);
					rotationJoystick.enabled = true;
					movementJoystick.enabled = true;
					IsEnableInterectCameraButton(false, false);
					circle3.gameObject.SetActive(true);
					GetArrowPositionPoint(circle3.transform);
					break;
				case 11:
                    Utility.FadeOutUiGroup(tutorialSteps[9], 0.5f);
                    Utility.FadeInUiGroup(tutorialSteps[10], 0.5f);
					circle3.gameObject.SetActive(false);
					circle4.gameObject.SetActive(true);
					GetArrowPositionPoint(circle4.transform);
					break;
				case 12:
					Timing.RunCoroutine(FireFromLastPlayer());
					break;
				case 13:
                    // Inside the fade, this object is deactivated, the joysticks are stopped, the
                    // last group is faded out, kill values are written and the scoreboard is shown
                    // with reward locked. After 5 through InvokeAction, the scoreboard tutorial
                    // and 2x screen appear, and the back button is rerouted to the main menu.
                    ScreenFader.Instance.StartFadeInOut(0.5f, 0.5f, null, () => 
					{
						this.gameObject.SetActive(false);
						movementJoystick.enabled = false;
						rotationJoystick.enabled = false;

						Utility.FadeOutUiGroup(tutorialSteps[11], 0.5f);
						MethodSetKillValue();
						MainMenuManager.Instance.scoreboardPanel.gameObject.SetActive(true);
						
						MainMenuManager.Instance.scoreboardPanel.reward.interactable = false;
						this.InvokeAction(() => 
						{
							MainMenuManager.Instance.scoreboardPanel.TutorialInScoreboard();
							TwoXClaimScreenProcess();
						}, 5f);
						BackButtonProcess();
					});
					break;
			}
			// Runs after every call, whatever the number. If the counter starts at 0 and calls
			// arrive in order, case 1 leaves it at 1, which is what PlayerAimCallback needs for
			// case 2; after cases 2 and 3 it is 3, which gates case 4.
			TutorialManager.Instance.tutorialStepNumber++;
		}
		#endregion

		/// <summary>
		/// Spawns the 2x overlay inside the scoreboard, stretched to fill it; its button must sit
		/// at child 0 of child 0. A click grants the bonus, opens the name popup and destroys the
		/// overlay. After OK and a 0.5 delay, the popup's handler resets usage limits, goes back,
		/// hides the popup, restores FragGrenade ammo to defaultAmmo and stores Tutorial = 1 in
		/// PlayerPrefs.
		/// </summary>
		void TwoXClaimScreenProcess()
		{
			tutorial2xScreen = Instantiate(tutorial2xButtonScreen, MainMenuManager.Instance.scoreboardPanel.transform).GetComponent<RectTransform>();
			tutorial2xScreen.anchorMin = Constants.vector2Zero;
			tutorial2xScreen.anchorMax = Constants.vector3One;
			tutorial2xScreen.pivot = new Vector2(0.5f, 0.5f);
			tutorial2xScreen.transform.localScale = Vector2.one;
			tutorial2xScreen.anchoredPosition = Constants.vector2Zero;
            tutorial2xScreen.transform.GetChild(0).GetChild(0).GetComponent<Button>().onClick.AddListener(() =>
			{
				MainMenuManager.Instance.scoreboardPanel.rewardPanel.On2xBonusProcess();

                MainMenuManager.Instance.enternamePopup.OpenPopup(false);
				MainMenuManager.Instance.enternamePopup.okBtn.onClick.AddListener(() => 
				{
					this.InvokeAction(() =>
					{
						MainMenuManager.Instance.ResetUsageLimits();
						MainMenuManager.Instance.BackButtonPressed(false, true);
						MainMenuManager.Instance.enternamePopup.gameObject.SetActive(false);
						DataManager.Instance.Gamedata.ammoCount["FragGrenade"] = WeaponUpgradeDataHolder.Instance.GetWeaponUpgradeDataOf("FragGrenade").ammoParameters.defaultAmmo;
						PlayerPrefs.SetInt("Tutorial", 1);
					}, 0.5f);
				});
				Destroy(tutorial2xScreen.gameObject);
            });
        }

		/// <summary>
		/// The registered handler hides the scoreboard behind the loading screen, restores the
		/// main-menu panels, heading, gift controller and background, loads the Mainmenu scene and
		/// marks the tutorial completed.
		/// </summary>
		void BackButtonProcess()
		{
			MainMenuManager.Instance.SetBackButtonPressEvent(() =>
			{
				StartScreenUIManager.Instance.EnableLoadingScreen(true, null, 0.5f, 0.5f, () =>
				{
					MainMenuManager.Instance.scoreboardPanel.gameObject.SetActive(false);
					MainMenuManager.Instance.EnableInUi();
					MainMenuManager.Instance.mainmenuPanels[1].gameObject.SetActive(true);
					MainMenuManager.Instance.mainMenuHeading.gameObject.SetActive(true);
					MainMenuManager.Instance.dailyGiftController.transform.parent.gameObject.SetActive(true);
					MainMenuManager.Instance.background.gameObject.SetActive(true);
					MainMenuManager.Instance.LoadSceneForGamePlay("Mainmenu");
					MainMenuManager.Instance.TutorialCompleted();
				});
			}, true);
		}

		/// <summary>
		/// Fires targetPlayer[3]'s weapon on each pass. Each pass waits two frames but adds only
		/// one deltaTime, so at 60 fps about 30 passes span roughly one second. Once i exceeds
		/// 0.45, each remaining pass deals 1000 bullet damage to targetPlayer[2], sourced from
		/// targetPlayer[3].
		/// </summary>
		IEnumerator<float> FireFromLastPlayer()
		{
			for (float i = 0f; i < 0.5f; i += Time.deltaTime)
			{
				targetPlayer[3].weaponManager.OnWeaponFire();
				if (i > 0.45f)
					targetPlayer[2].Damage(new DamageParameters { damage = 1000f,
						originalSource = targetPlayer[3].transform, damageType = DamageParameters.DamageType.bullet });
				yield return 0f;
				yield return 0f;

			}
            if (GameManager.Instance)
                GameManager.Instance.AutoFireOn = true;
        }


	}
}
