/*
 * Runs the main menu scene: it holds inspector references to every menu panel and popup, publishes
 * the first instance through the static Instance, and drives navigation between the menu,
 * equipment, crate, LAN lobby and online multiplayer screens. Awake builds a name lookup of weapon
 * upgraders and registers one of two daily gift reward tables with the daily gift controller.
 * OnEnable resets lobby and network flags, refreshes the heading, queues popups and loads the
 * equipped gun sprites, which OnDisable releases again. Back navigation goes through one shared
 * backButtonDelegate: each screen-opening button stores the action that restores the menu, and
 * BackButtonPressed runs it after a screen fade. It also counts uses of the pulse pistol, frag
 * grenade and remote C4 against remote-configured limits and the ammo held by weaponUpgrader[0]
 * and [1], saving every change through DataManager.SaveGameData.
 */
using Ixnenor.MazeMilitia.Gameplaycode;
using com.ixnenor.mazemilitia;
using UnityEngine;
using UnityEngine.UI;
using ExitGames.Client.Photon;
using UnityEngine.SceneManagement;
using System.Collections;
using MovementEffects;
using System;
using System.Collections.Generic;
using com.clans.UI;
using UIManager = com.ixnenor.mazemilitia.UIManager;

namespace torrelio.ui.mazemilitia
{
	public class MainMenuManager : MonoBehaviour
	{
		/// <summary>
		/// Set only when empty, so the first MainMenuManager to run Awake stays the published
		/// instance; a later one still runs its own Awake, including the daily gift registration.
		/// </summary>
		public static MainMenuManager Instance;
		/// <summary>
		/// Raised at the end of OnWeaponAmmoPurchased, after the new count is saved, with the same
		/// weapon name and count the method received.
		/// </summary>
		public WeaponAmmoPurchased weaponAmmoPurchased;

		#region Public Panels
		[Header("Scripts")]
		public Equipments equipmentPanel;
		public GunSelectScript gunSelectPanel;
		public ProfileScript profilePanel;
		public MainMenuRecommendItem mainmenuRecommendItem;
		public DailyGiftController dailyGiftController;
		public MainmenuHeading mainMenuHeading;
		public ClanPanel clanPanel;
		public CrateScript cratePanelScript;
		public PopupPanel1 popupPanel1;
		public LevelViewPopUP levelViewPopup;
		public InGameRespawn inGameRespawn;
		public InGamePlayUi inGamePlayui;
		public AchivementPopup achievementPopup;
		public RateUsPopup rateUsPopup;
		public ProPackTimer propackTimer;
		public XpandBonusTimer xpandBonusTimer;
		public InAppPurchaseUI inAppPurchaseUiPanel;
		public NewsFeedPanel newsFeedUiPanel;
		public LevelupgradePopup levelUpgradePopup;
		public InviteFriendGunSelect invitFriendGunSelect;
		public FirstDayBonus firstDayBonus;
		public PopupSequencer popupSequencers;
		public EnterNamePopup enternamePopup;
		/// <summary>
		/// Index 0 is the object EnableMainUiObjects toggles unless ignoreMovingMaze is set, and
		/// index 1 must carry the Camera read by ResizeSpriteToScreen; EnableInUi shows 1 and hides
		/// 0, while the LAN lobby callback does the reverse.
		/// </summary>
		public GameObject[] mainmenuPanels;
		#endregion

		#region Variables 

		/// <summary>
		/// Set to true only when OnMultiplayerButtonPressAction starts a Photon connection, and
		/// cleared on every OnEnable.
		/// </summary>
		[HideInInspector]
		public bool checkPreOnlineStatus;
		/// <summary>
		/// Becomes true only inside the LAN lobby loaded handler and is reset each time the menu is
		/// enabled.
		/// </summary>
		public bool isInLanMultiPlayer;

		/// <summary>
		/// The action BackButtonPressed runs; SetBackButtonPressEvent replaces it or appends to it,
		/// so it can hold several chained handlers that run in the order they were added.
		/// </summary>
		public System.Action backButtonDelegate;
		/// <summary>
		/// Invoked once per OnEnable through OnMainMenuLoaded; subscribers get no arguments and
		/// nothing runs while it is null.
		/// </summary>
		public System.Action mainMenuLoaded;

		public GameObject backgroundPartical,
		gunSelectPartical,
		onlineScripts;
		public SpriteRenderer background;

		public ScoreboardPanel scoreboardPanel;

		public Image PrimaryGun, SecondaryGun;
		public Text primaryGunName, secondaryGunName;
		public Button playWithFriendButton, onlineMultiPlayerButton;
		public Image feedbackBtn;

		public FlashAnimation cashAnim, goldAnim, propackAnim, xpAnim, primaryAnim, secondaryAnim;
		[HideInInspector]
		public bool dailybonusPropack;

		#endregion

		#region Weapon Upgrade Variables
		/// <summary>
		/// Order matters: index 0 is treated as the frag grenade upgrader and index 1 as the remote
		/// C4 upgrader by the usage and hiding code below, so the list needs at least two entries.
		/// </summary>
		public List<GunWeaponUpgrader> weaponUpgrader = new List<GunWeaponUpgrader>();
		/// <summary>
		/// Keyed by each upgrader's GameObject name; Awake fills it with Add, which throws if two
		/// upgraders share a name.
		/// </summary>
		public Dictionary<string,GunWeaponUpgrader> weaponUpgraderDictionary = new Dictionary<string,GunWeaponUpgrader>();

		/// <summary>
		/// The plain UsageLimit values are overall caps (grenade and remoter are overwritten by
		/// FetchRemoteValues), and the Applicable values are the caps still open, recomputed by
		/// ResetApplicableUsageLimits from what has been used and what ammo is held.
		/// </summary>
		[HideInInspector]
		public int remoterApplicableUsageLimit = 3, remoterUsageLimit = 3, //remoter is allowed only 3 times
		fragGrenadeApplicableUsageLimit = 5, fragGrenadeUsageLimit = 5, //Grenade is allowed only 5 times
		ppApplicableUsageLimit = 2, ppUsageLimit = 2; //PP are allowed only 2 time;

		/// <summary>
		/// The plain counts are zeroed by both reset methods, while the Total counts survive
		/// ResetApplicableUsageLimits and are zeroed only by ResetUsageLimits, so they measure use
		/// across several applicable-limit resets.
		/// </summary>
		[HideInInspector]
		public int remoterUsageCount = 0, 
		remoterTotalUsageCount = 0,
		fragGrenadeUsageCount = 0,
		fragGrenadeTotalUsageCount = 0,
		ppUsageCount = 0,
		ppTotalUsageCount = 0;

		[HideInInspector]
		private Sprite giftGunSprite;
		Atlas gunSpritesAtlas;
		#endregion

		private void Awake()
		{
			if (Instance == null)
			{
				Instance = this;
			}
			// Clearing first keeps the dictionary an exact mirror of the inspector list before it
			// is rebuilt.
			weaponUpgraderDictionary.Clear();
			for (int i = 0; i < weaponUpgrader.Count; i++)
			{
				// Each upgrader's LoadData runs here, before the upgrader becomes reachable by
				// name or is read by the usage methods.
				weaponUpgrader [i].LoadData ();
				weaponUpgraderDictionary.Add (weaponUpgrader [i].gameObject.name, weaponUpgrader [i]);
			}
			// Exactly one reward table is registered: the 20 entry table when the saved max day
			// count equals maxDayDailyBonus, the 10 entry table otherwise.
			if(DataManager.Instance.Gamedata.DbMaxDayCount==DataManager.Instance.maxDayDailyBonus){
				DB20Days ();
			}else
			DB10Days ();
			// The PlayerPrefs key defaults to 0 when missing, so RateUsValue grows on every Awake
			// until the stored value rises above 4.
			if (PlayerPrefs.GetInt ("RateKariDidhu", 0) <= 4)
			{
				DataManager.Instance.RateUsValue++;
			}
		}

		private void Start()
		{
			
			// Subscribed here and removed in OnDestroy, so TakeTrial.Instance must exist both when
			// Start runs and when this object is destroyed.
			TakeTrial.Instance.trialSceneLoaded += OnTrialSceneLoaded;
			// Unity runs Start after the first OnEnable, so BackgroundManager(0) has already given
			// the background a sprite whose bounds this resize reads.
			ResizeSpriteToScreen ();
		}

		private void OnEnable()
		{
			//Disable response to all messages
			PhotonNetwork.SendMonoMessageTargets = null;
			mainMenuHeading.ManageNewsFeedButton();
			inGamePlayui.WaitingForOtherDisable();
			inGamePlayui.StopRoundTimeCountDown ();
			isInLanMultiPlayer = false;
			// Switches to the main menu background and releases the equipment and gun select
			// backgrounds.
			BackgroundManager (0);
			background.gameObject.SetActive (true);
			EnableBackButton (false);
			mainMenuHeading.Exitbuttons.gameObject.SetActive (true);
			// Clears the back handler, so a back press right after returning to the menu does
			// nothing until a button stores a new action.
			SetBackButtonPressEvent(null,true);
			OnMainMenuLoaded ();
			// Resetting quick join and play here stops a later multiplayer press from taking the
			// leaderboard quick join path by mistake.
			NetworkManager.Instance.IsQuickJoin = false;
			NetworkManager.Instance.IsPlay = false;
			checkPreOnlineStatus = false;
			FetchRemoteValues();
			mainMenuHeading.InviteButtonCheck ();
			xpandBonusTimer.RefreshXpBonusPanel();
			mainMenuHeading.CheckLevelUpgrader ();
			// The Contains check keeps the achievement popup from being queued twice when the menu
			// is enabled again before the queue is shown.
			if (DataManager.Instance.Gamedata.unlockedAchievementsName.Count > 0)
			{
				if (!popupSequencers.popups.Contains("AchivementPopup"))
					popupSequencers.popups.Add("AchivementPopup");
			}
			//Show Sequence here

			if(!dailyGiftController.transform.parent.gameObject.activeInHierarchy)
				popupSequencers.OpenPopupInSequence ();

			Ixnenor.MazeMilitia.Gameplaycode.Analytics.LogScreenView ("MainMenu");

			// Gun images are looked up as "GunImage/" plus the equipped name, the same path
			// SetDefualtValues builds.
			LoadSprite(PrimaryGun, "GunImage/" + DataManager.Instance.Gamedata.equipedPrimaryGunName);
			LoadSprite(SecondaryGun, "GunImage/" + DataManager.Instance.Gamedata.equipedSecondaryGunName);

			// Concatenating with an empty string turns a null gun name into an empty label instead
			// of throwing.
			primaryGunName.text =  "" + DataManager.Instance.Gamedata.equipedPrimaryGunName;
			secondaryGunName.text = "" + DataManager.Instance.Gamedata.equipedSecondaryGunName;
			feedbackBtn.gameObject.SetActive (false);
			// The feedback button stays hidden unless the stored "Feedback" preference is exactly
			// 2; a missing key reads as 0.
			if (PlayerPrefs.GetInt ("Feedback", 0) == 2)
			{
				feedbackBtn.gameObject.SetActive (true);
			}

			inGamePlayui.optionMenuPanel.SetActive (false);
			// This is a Unity coroutine on this component, so it stops if the menu is disabled
			// before the two seconds pass.
			StartCoroutine (LateTimerStart ());
		}

		private void OnDisable()
		{
			mainMenuHeading.ManageNewsFeedButton();
			mainMenuHeading.InviteButtonCheck ();
			// Releases the two gun sprites loaded by OnEnable so they are not held while the menu
			// is off.
			UnloadResourceImages (new Image[] { PrimaryGun, SecondaryGun});
		}

		private void OnDestroy()
		{
			// Matches the subscription made in Start.
			TakeTrial.Instance.trialSceneLoaded -= OnTrialSceneLoaded;
		}


		/// <summary>
		/// Calls both timers' OnEnable by hand two seconds after the menu opens, after the popups
		/// and sprites above have been set up.
		/// </summary>
		IEnumerator LateTimerStart()
		{
			yield return new WaitForSeconds(2f);
			propackTimer.OnEnable();
			xpandBonusTimer.OnEnable();
		}

		/// <summary>
		/// Does nothing when no one has subscribed to mainMenuLoaded.
		/// </summary>
		private void OnMainMenuLoaded()
		{
			if (mainMenuLoaded != null)
			{
				mainMenuLoaded ();
			}
		}

		#region public functions
		/// <summary>
		/// Restores the plain menu layout: menu panel 1 on, panel 0 off, background and particles
		/// on.
		/// </summary>
		public void EnableInUi()
		{
			gameObject.SetActive(true);
			mainmenuPanels[0].SetActive(false);
			mainmenuPanels[1].SetActive(true);
			background.gameObject.SetActive (true);
			backgroundPartical.SetActive(true);
		}

		/// <summary>
		/// The back button is shown and the exit buttons hidden before the object is deactivated,
		/// because deactivation fires OnDisable and releases the gun sprites.
		/// </summary>
		public void DisableInUi()
		{
			
			backgroundPartical.SetActive(false);
			EnableBackButton (true);
			mainMenuHeading.Exitbuttons.gameObject.SetActive (false);
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Reloads both gun images and labels from saved data; callers that change guns unload the
		/// old images first, as EquipGunChange does.
		/// </summary>
		public void SetDefualtValues()
		{
			LoadSprite(PrimaryGun, "GunImage/" + DataManager.Instance.Gamedata.equipedPrimaryGunName);
			LoadSprite(SecondaryGun, "GunImage/" + DataManager.Instance.Gamedata.equipedSecondaryGunName);
			primaryGunName.text =  "" + DataManager.Instance.Gamedata.equipedPrimaryGunName;
			secondaryGunName.text =  "" + DataManager.Instance.Gamedata.equipedSecondaryGunName;
		}

		/// <summary>
		/// Each button is touched only if assigned, and the two are driven by the same check with
		/// opposite values, so at most one of them shows.
		/// </summary>
		public void ManageOnlineMultiplayerButton()
		{
			if (onlineMultiPlayerButton != null)
				onlineMultiPlayerButton.gameObject.SetActive (MyFB.Instance.HaveReadPermissions ());
			if (playWithFriendButton != null)
				playWithFriendButton.gameObject.SetActive (!MyFB.Instance.HaveReadPermissions ());
		}

		#endregion

		#region Main Menu Button Actions

		public void OnEquipmentSelectButtonPressed()
		{
			Analytics.LogDashboardScreenItemClick("EquipmentButton");
			// The menu is hidden and the equipment panel opened only inside the loading screen
			// callback, and the stored back action is EnableInUi so back returns straight to this
			// menu.
			StartScreenUIManager.Instance.EnableLoadingScreen(true,null,0.5f,1f	,()=>{
				DisableInUi();
				mainMenuHeading.gameObject.SetActive(false);
				SetBackButtonPressEvent(EnableInUi,true);
				equipmentPanel.EnableInUi();
			});

		}

		public void OnCrateButtonPressed()
		{
			Analytics.LogDashboardScreenItemClick("CrateButton");
			// Shrinks the crate panel's first child to zero in 0.1 s, then grows it to full size
			// over 0.2 s, activating the crate panel when the growth starts so it appears from
			// zero scale.
			LeanTween.scale (cratePanelScript.transform.GetChild (0).gameObject, Constants.vector3Zero, 0.1f).setEase (LeanTweenType.easeOutCubic).setOnComplete (() =>
				{
					LeanTween.scale (cratePanelScript.transform.GetChild (0).gameObject, Constants.vector3One, 0.2f).setEase (LeanTweenType.easeInOutCubic).setOnStart (() =>
						{
							cratePanelScript.gameObject.SetActive (true);
						});
				});
		}

        public void OnLANMultiplayerButtonPressed()
        {
		Analytics.LogDashboardScreenItemClick("LANButton");
            // LobbyScene loads only after the player prefab is ready; the callback then hides the
            // menu and stores a handler that switches on LAN mode, opens the LAN create and join
            // panel and swaps the menu panels.
            LoadSceneForGamePlay("LobbyScene", () =>
            {
                DisableInUi();
                mainMenuHeading.gameObject.SetActive(false);
                SetBackButtonPressEvent(EnableInUi, true);
                StartScreenUIManager.Instance.onLanLobbySceneLoaded = () =>
                {
                    isInLanMultiPlayer = true;
                    UIManager.Instance.lan_CreateJoinPanel.EnableInUi();
                    mainmenuPanels[0].SetActive(true);
                    mainmenuPanels[1].SetActive(false);
                    background.gameObject.SetActive(false);
                    backgroundPartical.SetActive(false);
                };
            });
        }

        public void OnMultiplayerButtonPressed()
        {
            OnMultiplayerButtonPressAction();
        }

        /// <summary>
        /// A region of none means the saved region from game settings, both for the labels and in
        /// CheckRegionCodeInUI. Without a network connection only the internet popup shows. With
        /// read permissions or a quick join, it shows a loading screen, connects to Photon if
        /// needed and starts loading the player prefab. Otherwise it shows a loading screen and
        /// calls FbInit(true) when that screen has appeared.
        /// </summary>
        public void OnMultiplayerButtonPressAction(CloudRegionCode regionCode = CloudRegionCode.none)
        {
		if (InternetConnectionChecker.IsDeviceConnectedToNetwork ()) {
			CheckRegionCodeInUI(regionCode, UIManager.Instance.online_CreateJoinPanel.regionCode);
			CheckRegionCodeInUI(regionCode, UIManager.Instance.online_JoinGamePanel.regionText);

			if (MyFB.Instance.HaveReadPermissions() || NetworkManager.Instance.IsQuickJoin)
			{
				Analytics.LogDashboardScreenItemClick("OnlineButton");

				if (NetworkManager.Instance.IsQuickJoin) {
					// This is quick join from leadership board
					StartScreenUIManager.Instance.EnableLoadingScreen (true, null, 0.5f, 0.5f, null, GetTempLoadingScreenNo ());
					// Quick join shows the stored loading screen number and then advances it: 7
					// shows 7 and stores 8, 12 shows 12 and stores 8 because 13 wraps back to 8.
					SetTempLoadingScreenNo (GetTempLoadingScreenNo ());
				} else {
					StartScreenUIManager.Instance.EnableLoadingScreen (true, null, 0.5f, 0.5f);
				}

                //Request Connect When not connected
                if (!PhotonNetwork.connected)
                {
                    PhotonLauncher.Instance.Connect(regionCode);
                    checkPreOnlineStatus = true;
                }

				// CancelWith ties the MEC coroutine to this GameObject, so the prefab load wait
				// ends if the menu object goes away first.
				Timing.RunCoroutine (LoadingOnlinePrefab ().CancelWith (gameObject));
			}
			else if (!NetworkManager.Instance.IsQuickJoin)
			{
				StartScreenUIManager.Instance.EnableLoadingScreen (true, () =>
                {
					MyFB.Instance.FbInit(true);

                }, 0.5f, 0.5f);
			} 
		} else {
			StartGameUI.Instance.ShowInternetPopup ();
		}
        }

		/// <summary>
		/// Fills a region label with the region's display name. Green (30/255, 1, 0) marks the
		/// region equal to the automatic one, and red-orange (1, 58/255, 0) marks any other.
		/// </summary>
		public void CheckRegionCodeInUI(CloudRegionCode regionCode, Text _text)
		{
			regionCode = regionCode == CloudRegionCode.none ? DataManager.Instance.Gamedata.gameSettings.regionCode : regionCode;
			_text.text = "<color=white>SERVER </color> " + mainMenuHeading.settingsPanel.GetRegionName (regionCode);
			_text.color = regionCode == DataManager.Instance.GetAutomaticRegion() ? new Color (30 / 255f, 1, 0) : new Color (1, 58 / 255f, 0);
		}

		public void OnQuickPlayButtonClicked ()
		{
			if (InternetConnectionChecker.IsDeviceConnectedToNetwork ()) {
				Analytics.LogDashboardScreenItemClick ("BattleButton");
				NetworkManager.Instance.IsQuickJoin = true;
				// IsQuickJoin is set and the create and join panel's quick play handler subscribed
				// before the shared multiplayer path runs, so that path takes its quick join
				// branch.
				NetworkManager.Instance.QuickJoinButtonAction += UIManager.Instance.online_CreateJoinPanel.OnQuickPlayButtonClicked;
				OnMultiplayerButtonPressed ();
			} else {
				StartGameUI.Instance.ShowInternetPopup ();
			}
		}

        public void OnlineMultiplayerButtonFader()
        {
		SetBackButtonPressEvent(EnableInUi,true);
            // On a quick join the create and join panel is not opened; only the back action is
            // stored.
            if (!NetworkManager.Instance.IsQuickJoin)
            {
                UIManager.Instance.online_CreateJoinPanel.EnableInUi();
            }
        }

        public void OnBuyPropackButtonClicked()
        {
			Analytics.LogDashboardScreenItemClick("PropackBuyButton");
            IAPurchaser.Instance.BuyPropack();
        }

		public void OnFeedbackButtonClicked()
		{
			UnityEngine.Application.OpenURL ("https://forms.example/feedback");
		}

		public void CongnitoResetGunSelectNEquipmentPanels()
		{
			// Closes whichever of the gun select and equipment panels is active, then returns to
			// the plain menu layout.
			if (gunSelectPanel.gameObject.activeInHierarchy)
				gunSelectPanel.DisableInUi();
			if (equipmentPanel.gameObject.activeInHierarchy)
				equipmentPanel.DisableInUi();
			EnableInUi();
		}

		public void PlayerIsInGamePlayScene()
		{
			UIManager.Instance.lan_PlayerListPanel.DisableThisPanel();
		}

		public void isWonMission(bool isWinner)
		{
			// The scoreboard opens inside the fade callback, with IsGameVictory set before the
			// panel is activated; only a win increments the victory banner counter.
			ScreenFader.Instance.StartFadeInOut(0.5f,0.5f,null,()=>
			{
				if (isWinner)
				{
					
					DebugHelper.Log("----------------------Won Mission and Opening Victory panel--------------------");
					scoreboardPanel.rewardPanel.IsGameVictory = true;
					BannerEvents.Instance.bannerVictory++;
					scoreboardPanel.gameObject.SetActive(true);
				}
				else
				{
					DebugHelper.Log("-----------------------Lost Mission and Opening Victory panel---------------------");
					scoreboardPanel.rewardPanel.IsGameVictory = false;
					scoreboardPanel.gameObject.SetActive(true);
				}
			});

		}

		public void PanelScaleOne(GameObject PanelName)
		{
			// Scale is forced to zero first so every call grows the panel from nothing over 0.2 s,
			// and the parent is activated as the tween starts.
			PanelName.transform.localScale = Constants.vector3Zero;
			LeanTween.scale (PanelName, Constants.vector3One, 0.2f).setEase (LeanTweenType.easeInOutCubic).setOnStart (() =>
				{
					PanelName.transform.parent.gameObject.SetActive (true);
				});
		}



		#endregion

		#region OnGame Button Actions

		/// <summary>
		/// Kept so a repeat call can kill the pending coroutine before starting a new one.
		/// </summary>
		CoroutineHandle _backButtonManager;

		public void ManageBackButton()
		{
			// Restarts the countdown rather than stacking it: calls at 0 s and 1.5 s keep the back
			// button hidden until 3.5 s.
			Timing.KillCoroutines(_backButtonManager);
			_backButtonManager = Timing.RunCoroutine(EnableBackButtonAfterSeconds(2f));
		}

		IEnumerator<float> EnableBackButtonAfterSeconds(float timeInSeconds)
		{
			EnableBackButton(false);
			yield return Timing.WaitForSeconds(timeInSeconds);
			EnableBackButton(true);
		}

		public void EnableBackButton(bool isEnable = true)
		{
			mainMenuHeading.Backbuttons.gameObject.SetActive(isEnable);
		}

		public void SetBackButtonPressEvent(System.Action action, bool clearAll = false)
		{
			mainMenuHeading.NewMedalImage.gameObject.SetActive (false);
            // With clearAll the new action replaces every stored handler; otherwise it is appended
            // to the multicast delegate and runs after the earlier ones.
            if (clearAll)
			backButtonDelegate = action;
            else
			backButtonDelegate += action;
				mainMenuHeading.NewMedalImage.gameObject.SetActive (true);
		}

		/// <summary>
		/// Runs the stored back action, after a 0.1 s and 0.5 s fade when useFader is set or at
		/// once otherwise; nothing happens when no action is stored.
		/// </summary>
		public void BackButtonPressed(bool useFader = true, bool clearAll = false)
		{
			if (useFader)
			{
				ScreenFader.Instance.StartFadeInOut(0.1f,0.5f,null,()=>
					{
						if(backButtonDelegate != null)
						{
							backButtonDelegate();
							// The delegate is cleared only after it has run, so with clearAll any
							// back action that a handler stores during its own call is wiped as
							// well.
							if(clearAll)
								ClearBackButtonDelegate();
								
						}
					});

			}
			else
			{
				if (backButtonDelegate != null)
				{
					backButtonDelegate();
					if (clearAll)
						ClearBackButtonDelegate();

				}
			}


		}

		void ClearBackButtonDelegate()
		{
			backButtonDelegate = null;
		}

		/// <summary>
		/// A call with no arguments binds to this overload rather than the one with default
		/// parameters, so it always fades and never clears the stored action.
		/// </summary>
		public void BackButtonPressed()
		{
			ScreenFader.Instance.StartFadeInOut(0.1f,0.5f,null,()=>
				{
					if(backButtonDelegate != null)
					{
						backButtonDelegate();
						
					}
				});

		}

		public void EnableMainUiObjects(bool isEnable, bool modifyOnlineScripts = true, bool modifyBackground = false, bool ignoreMovingMaze = false)
		{
			// The heading follows isEnable while the in-game play UI always takes the opposite
			// state.
			mainMenuHeading.gameObject.SetActive(isEnable);
			if (modifyOnlineScripts){
			}

			// The background is changed only on request, and hiding it also drops its sprite
			// reference.
			if (modifyBackground)
			{
                    backgroundPartical.SetActive(isEnable);

				background.gameObject.SetActive(isEnable);
				if (isEnable == false)
					background.sprite = null;
			}
			inGamePlayui.gameObject.SetActive(!isEnable);
			inGamePlayui.EnableFullGamePlayControls(!isEnable);
			// While the gun select trial screen is on, menu panel 1 is forced off whatever
			// isEnable is.
			if (gunSelectPanel.takeTrailScreenOn == true)
			{
				mainmenuPanels[1].SetActive(false);
			}
			if (ignoreMovingMaze == false)
				mainmenuPanels[0].SetActive(isEnable);
			// Returning to the menu also closes the scoreboard and the respawn UI.
			if (isEnable)
			{
				scoreboardPanel.gameObject.SetActive(false);
				inGamePlayui.respawningUiPanel.DisableInUi();
			}
		}

		public void OnTrialSceneLoaded(bool loaded)
		{
			// Going into the trial, the menu objects are turned off; EnableMainUiObjects(false)
			// switches full gameplay controls on, so the next call turning them off must come
			// after it.
			if (loaded) //true for trial on gun select screen
			{
				inGamePlayui.gameObject.SetActive(true);
				gunSelectPanel.gameObject.SetActive(false);
				EnableMainUiObjects(false, true, false, false);
				inGamePlayui.EnableFullGamePlayControls(false);
			}
			else {
				inGamePlayui.gameObject.SetActive(false);
				MainMenuRecommendItem.Instance.RentSceneToGunSelect();
				gunSelectPanel.gameObject.SetActive(true);
				mainmenuPanels[1].SetActive(true);
				// Coming back, ignoreMovingMaze keeps EnableMainUiObjects from showing panel 0,
				// and the next line hides it explicitly.
				EnableMainUiObjects(true, true, false, true);
				mainmenuPanels[0].SetActive(false);
			}
			// Both paths close the loading screen half a second later through a MEC coroutine.
			Timing.RunCoroutine(DisableLoadingPanel(0.5f));
		}

		public void InAppItemPurchased()
		{
            // Unity's object truth test also treats a destroyed panel as missing here.
            if (inAppPurchaseUiPanel)
                inAppPurchaseUiPanel.gameObject.SetActive(false);
		}

        public void OnPropackPurchased()
        {
            InAppItemPurchased();
            propackTimer.ProPackPurchased();
        }

		/// <summary>
		/// Waits the given seconds, then hides the loading screen with 0.5 s fades.
		/// </summary>
		public IEnumerator<float> DisableLoadingPanel(float times)
		{
			yield return Timing.WaitForSeconds(times);
			StartScreenUIManager.Instance.EnableLoadingScreen(false, null, 0.5f,0.5f);
		}

		public void EquipGunChange(string gunName)
		{
			// A name that is neither primary nor secondary leaves the equipped guns unchanged, but
			// images are still reloaded and data saved.
			if (WeaponUpgradeDataHolder.Instance.GetCategoryOfWeapon(gunName) == WeaponCategory.Primary)
			{
				primaryAnim.StartAnimation();
				DataManager.Instance.Gamedata.equipedPrimaryGunName = gunName;
			}
			else if (WeaponUpgradeDataHolder.Instance.GetCategoryOfWeapon(gunName) == WeaponCategory.Secondary)
			{
				secondaryAnim.StartAnimation();
				DataManager.Instance.Gamedata.equipedSecondaryGunName = gunName;
			}
			// The old gun sprites are released before SetDefualtValues loads the new ones.
			UnloadResourceImages (new Image[]{ PrimaryGun, SecondaryGun });
			SetDefualtValues();
			DataManager.Instance.SaveGameData(false);
		}

		public void BackgroundManager(int number)
		{
			// Each case clears the renderer's sprite, releases the other two backgrounds and loads
			// the requested one; any other number leaves the background untouched.
			switch (number)
			{
			case 0://MainMenu Background
				background.sprite = null;
				SpriteManager.Instance.RemoveSprite("BG/GunSelectBG");
				SpriteManager.Instance.RemoveSprite("BG/EquipmentsBG");
				background.sprite =SpriteManager.Instance.LoadSpriteAtPath ("BG/MainMenuBG");	
				break;

			case 1://Equipment
				background.sprite = null;
				SpriteManager.Instance.RemoveSprite("BG/GunSelectBG");
				SpriteManager.Instance.RemoveSprite("BG/MainMenuBG");
				background.sprite = SpriteManager.Instance.LoadSpriteAtPath ("BG/EquipmentsBG");	
				break;
			case 2://GunSelect
				background.sprite = null;
				SpriteManager.Instance.RemoveSprite("BG/EquipmentsBG");
				SpriteManager.Instance.RemoveSprite("BG/MainMenuBG");
				background.sprite = SpriteManager.Instance.LoadSpriteAtPath ("BG/GunSelectBG");	
				break;
			}
		}

		/// <summary>
		/// Returns "Medal" plus levelNo divided by 8 rounded up, with a minimum of 1: level 5 gives
		/// Medal1, 8 gives Medal1, 9 gives Medal2, 16 gives Medal2 and 17 gives Medal3.
		/// </summary>
		public string GetMedalAtlasName(int levelNo)
		{
			string atlasName = "Medal"; ;
			int calc = levelNo / 8;
			if(calc == 0)
			{
				atlasName = atlasName + 1.ToString();
			}
			else
			{
				if(levelNo%8 >0)
				{
					calc+=1;
				}
				atlasName = atlasName + calc.ToString();
			}

			return atlasName;
		}

		public void LoadSprite(Image img, string path)
		{
			// All sprite loading for this menu goes through SpriteManager, which also handles the
			// matching unload.
			SpriteManager.Instance.AssignSpriteFromPath (img, path);
		}

		public void UnloadResourceImage(Image temp)
		{
			if (temp !=null)
			SpriteManager.Instance.UnloadImageSprite (temp);
		}

		public void UnloadResourceImages(params Image[] temp)
		{
			// Null entries are skipped, so images that are unassigned in the inspector can be
			// passed safely.
			for (int i = 0; i < temp.Length; i++) {
				if (temp [i] != null) {
					SpriteManager.Instance.UnloadImageSprite (temp [i]);
				}
			}
		}

		void ResizeSpriteToScreen()
		{
			if (background == null)
				return;

			// The scale is reset first, so it stays at 1 when menu panel 1 has no Camera.
			background.transform.localScale = new Vector3(1, 1, 1);

			// Assumes the background already has a sprite, since its bounds are read here.
			var width  = background.sprite.bounds.size.x;
			var height = background.sprite.bounds.size.y;
			var menuCamera = mainmenuPanels[1].GetComponent<Camera>();
			if (menuCamera != null)
			{
				// Stretches the sprite to fill the orthographic view: size 5 gives 10 world units
				// high, a 1920 by 1080 screen gives about 17.78 wide, and a 20 by 10 sprite then
				// scales to about 0.889 by 1.0.
				var worldScreenHeight = menuCamera.orthographicSize * 2.0;
				var worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;

				var xWidth = (float)worldScreenWidth / width;
				var yHeight = (float)worldScreenHeight / height;
				background.transform.localScale = new Vector3(xWidth, yHeight, 0);
			}
		}

		public int GetTempLoadingScreenNo()
		{
			// The loading screen number defaults to 7, and any stored value above 12 reads as 8,
			// so the numbers cycle through 8 to 12 after the first use.
			var tempLoadingNo = PlayerPrefs.GetInt("TempLoadingScreen", 7);
			if (tempLoadingNo > 12)
				tempLoadingNo = 8;
			return tempLoadingNo;
		}

		public void SetTempLoadingScreenNo(int _No)
		{
			// Advances past the number just shown and wraps above 12 back to 8: 12 stores 8 and 9
			// stores 10.
			_No++;
			if (_No > 12)
				_No = 8;
			PlayerPrefs.SetInt("TempLoadingScreen", _No);
		}

		public void TutorialCompleted()
		{
			// Subscribes once; the handler removes itself only when the scene named "Mainmenu"
			// loads, so other scene loads leave it subscribed.
			SceneManager.sceneLoaded += MainSceneLoaded;
		}

		void MainSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			if (scene.name == "Mainmenu")
			{
				// Closes the loading screen with a one second value and unsubscribes in the same
				// step, so it runs once per TutorialCompleted.
				StartScreenUIManager.Instance.DisableLodingScreen(1f);
				SceneManager.sceneLoaded -= MainSceneLoaded;
			}
		}

		public void TrahimamProcess()
		{
			// Closes every in-game, LAN and online lobby panel, the scoreboard and settings, then
			// restores the plain menu; the heading is hidden first and shown again only at the
			// end.
			mainMenuHeading.gameObject.SetActive(false);
			inGameRespawn.gameObject.SetActive(false);
			inGamePlayui.gameObject.SetActive(false);
			gunSelectPanel.DisableInUi();
			equipmentPanel.DisableInUi();
			gunSelectPanel.gameObject.SetActive(false);
			equipmentPanel.gameObject.SetActive(false);
			UIManager.Instance.online_CreateJoinPanel.gameObject.SetActive(false);
			UIManager.Instance.online_JoinGamePanel.gameObject.SetActive(false);
			UIManager.Instance.online_ModeSelectPanel.gameObject.SetActive(false);
			UIManager.Instance.online_GameDataSetPanel.gameObject.SetActive(false);
			UIManager.Instance.online_InviteFriendListPanel.gameObject.SetActive(false);
			UIManager.Instance.online_playerListPanel.gameObject.SetActive(false);
			UIManager.Instance.online_JoinPopupPanel.gameObject.SetActive(false);
			UIManager.Instance.online_TeamSelectionPanel.gameObject.SetActive(false);

			UIManager.Instance.lan_CreateJoinPanel.gameObject.SetActive(false);
			UIManager.Instance.lan_JoinGamePanel.gameObject.SetActive(false);
			UIManager.Instance.lan_ModeSelectPanel.gameObject.SetActive(false);
			UIManager.Instance.lan_GameDataSetPanel.gameObject.SetActive(false);
			UIManager.Instance.lan_PlayerListPanel.DisableThisPanel();
			UIManager.Instance.online_playerListPanel.ForGameEndProcess();
			scoreboardPanel.gameObject.SetActive(false);
			mainMenuHeading.settingsPanel.gameObject.SetActive(false);

			EnableInUi();
			mainMenuHeading.gameObject.SetActive(true);

		}
		public void Trahimam()
		{
			// The reset runs in the middle of a 0.5 s and 1 s fade, hidden behind the fader.
			ScreenFader.Instance.StartFadeInOut(0.5f, 1f,null,TrahimamProcess);
		}

        /// <summary>
        /// Set Weapon Ammo
        /// </summary>
        /// <param name="weaponName"></param>
        /// <param name="count"></param>
        public void OnWeaponAmmoPurchased(string weaponName, int count = 1)
        {
            // Adds ammo to the matching upgrader when one exists, then updates saved ammo. A
            // weapon with no saved count starts from its default ammo, so a default of 3 and a
            // purchase of 10 stores 13. Data is saved before subscribers are told.
            if (weaponUpgraderDictionary.ContainsKey(weaponName))
                weaponUpgraderDictionary[weaponName].ammo += count;
            if (DataManager.Instance.Gamedata.ammoCount.Contains(weaponName))
                DataManager.Instance.Gamedata.ammoCount[weaponName] += count;
            else
                DataManager.Instance.Gamedata.ammoCount.Add(weaponName, WeaponUpgradeDataHolder.Instance.GetWeaponUpgradeDataOf(weaponName).ammoParameters.defaultAmmo + count);
            DataManager.Instance.SaveGameData(false);
            if (weaponAmmoPurchased != null)
                weaponAmmoPurchased(weaponName, count);
        }

        public void FetchRemoteValues()
        {

			// Only the grenade and remoter caps come from remote values; the open caps are reset
			// to the full value, ignoring use recorded so far, while the pulse pistol cap is
			// untouched.
			fragGrenadeUsageLimit = UpdateChecker.Instance.MaxGrenade;
			fragGrenadeApplicableUsageLimit = fragGrenadeUsageLimit;
			remoterUsageLimit = UpdateChecker.Instance.MaxRemoter;
			remoterApplicableUsageLimit = remoterUsageLimit;
			DebugHelper.Log ("REmote values changed : " + fragGrenadeUsageLimit);
			   
        }

        public void ResetApplicableUsageLimits()
        {
            // The open cap is the overall cap minus total use. Grenade and remoter are also capped
            // by ammo held: grenade cap 5, 2 used, 2 grenades held gives 2. The pulse pistol uses
            // no ammo, so it is not capped.
            ppApplicableUsageLimit = ppUsageLimit - ppTotalUsageCount;
            fragGrenadeApplicableUsageLimit = fragGrenadeUsageLimit - fragGrenadeTotalUsageCount;
            if (fragGrenadeApplicableUsageLimit > weaponUpgrader[0].ammo)
                fragGrenadeApplicableUsageLimit = weaponUpgrader[0].ammo;
            remoterApplicableUsageLimit = remoterUsageLimit - remoterTotalUsageCount;
            if (remoterApplicableUsageLimit > weaponUpgrader[1].ammo)
                remoterApplicableUsageLimit = weaponUpgrader[1].ammo;
            // The per-call counts restart from zero, while totals keep accumulating until
            // ResetUsageLimits.
            ppUsageCount = 0;
            fragGrenadeUsageCount = 0;
            remoterUsageCount = 0;
        }

        public void ResetUsageLimits()
        {
            ppUsageCount = 0;
            fragGrenadeUsageCount = 0;
            remoterUsageCount = 0;
            ppTotalUsageCount = 0;
            fragGrenadeTotalUsageCount = 0;
            remoterTotalUsageCount = 0;
            // With all totals zeroed, the recomputed open caps become the overall cap or the ammo
            // held, whichever is smaller.
            ResetApplicableUsageLimits();

        }

		public void OnNonLauncherWeaponFired(string weaponName)
        {
            switch (weaponName)
            {
                case "PulsePistol":
                    // Pulse pistol use consumes no ammo; the label shows the overall cap minus
                    // total use, and reaching the open cap hides the button and bumps the
                    // explosive counter.
                    ppUsageCount++; ppTotalUsageCount++;
					inGamePlayui.pulsepistolText.text = (ppUsageLimit - ppTotalUsageCount).ToString();
                    if (ppUsageCount >= ppApplicableUsageLimit)
                    {
						inGamePlayui.pulsepistolText.transform.parent.gameObject.SetActive(false);
						inGamePlayui.AmmoExplosiveCounter++;
						inGamePlayui.gunStatus.GunStatusClicked();
                        // pp finished for this round
                    }
                    break;
                case "FragGrenade":
				Analytics.LogInGameItemClick ("Grenade");
                    // A throw counts only while grenade ammo remains, and it lowers both the
                    // upgrader's ammo and the saved count.
                    if (weaponUpgrader[0].ammo > 0)
                    {
                        weaponUpgrader[0].ammo -= 1;
                        fragGrenadeUsageCount++; fragGrenadeTotalUsageCount++;
                        DataManager.Instance.Gamedata.ammoCount[weaponName] -= 1;
						// The label shows the smaller of uses left and ammo held: cap 5, 3 used
						// and 4 held shows 2; with 1 held it shows 1.
						if (weaponUpgrader[0].ammo >= fragGrenadeUsageLimit - fragGrenadeTotalUsageCount)
						{
							inGamePlayui.fragGranadeText.text = (fragGrenadeUsageLimit - fragGrenadeTotalUsageCount).ToString();
                        }
                        else
						inGamePlayui.fragGranadeText.text =  weaponUpgrader[0].ammo.ToString();
                        // The grenade button hides when ammo runs out or the open cap is reached.
                        if (weaponUpgrader[0].ammo <= 0 || fragGrenadeUsageCount >= fragGrenadeApplicableUsageLimit)
                        {
						inGamePlayui.fragGranadeText.transform.parent.gameObject.SetActive(false);
						inGamePlayui.AmmoExplosiveCounter++;
                        }
                    }
                   
                    break;
                case "RemoteC4":
					Analytics.LogInGameItemClick ("Remoter");
                    if (weaponUpgrader[1].ammo > 0)
                    {
                        weaponUpgrader[1].ammo -= 1;
                        remoterUsageCount++; remoterTotalUsageCount++;
                        DataManager.Instance.Gamedata.ammoCount[weaponName] -= 1;
						// Same label rule as the grenade, but the remoter button is not hidden
						// here; HideRemoter applies that check.
						if (weaponUpgrader[1].ammo >= remoterUsageLimit - remoterTotalUsageCount)
						{
							inGamePlayui.remoterText.text = (remoterUsageLimit - remoterTotalUsageCount).ToString();
						}
                        else
                            inGamePlayui.remoterText.text = weaponUpgrader[1].ammo.ToString();
                    }
                    
                    break;
            }
		    // Saves after every call, including pulse pistol use and names that match no case.
		    DataManager.Instance.SaveGameData(false);
        }

		public void HideRemoter()
		{
			// Uses the same out-of-ammo or cap-reached test as the grenade, bumping the explosive
			// counter before hiding the button.
			if (weaponUpgrader[1].ammo <= 0 || remoterUsageCount >= remoterApplicableUsageLimit)
			{
				inGamePlayui.AmmoExplosiveCounter++;
				inGamePlayui.remoterText.transform.parent.gameObject.SetActive(false);

			}
		}

		/// <summary>
		/// Registers the 20 entry reward table: the controller calls back with a day index from 0
		/// to 19 that selects one reward popup, and each popup's callback usually resumes the popup
		/// sequence. Grants made directly in a case are covered by the save at the end, while
		/// grants inside methodAfterOk or methodAfterEquip happen later, when the popup invokes
		/// them.
		/// </summary>
		void DB20Days()
		{
			///Daily Gift
			dailyGiftController.Start(day =>
				{
					switch (day)
					{
					case 0:
						// Welcome Bonus
						firstDayBonus.gameObject.SetActive(true);
						// Day 0 gives 400 cash and 40 gold on OK, then, after the gold animation,
						// rents and equips M4Carbine for 60 minutes; players without the pro pack
						// first get pro pack time and the gun grant waits for that animation.
						firstDayBonus.okButtonClick =(() => {
							cashAnim.StartAnimation();
							DataManager.Instance.Gamedata.Cash += 400;
							goldAnim.StartAnimation();
							DataManager.Instance.Gamedata.Gold += 40;
							goldAnim.afterAnimation = () => {
								if (DataManager.Instance.Gamedata.playerProfile.hasPropackPurchased)
								{
									primaryAnim.StartAnimation();
									GiftGuns("M4Carbine",60);
									// If M4Carbine is already unlocked, GiftGuns grants a random
									// locked special gun instead, but this still equips M4Carbine.
									EquipGunChange("M4Carbine");
									popupSequencers.OpenPopupInSequence();
								}
								else
								{
									propackAnim.afterAnimation = () => {
										primaryAnim.StartAnimation();
										GiftGuns("M4Carbine",60);
										EquipGunChange("M4Carbine");
										popupSequencers.OpenPopupInSequence();
									};
									propackAnim.StartAnimation();
									dailybonusPropack = true;
									propackTimer.PropackTimeADD(60f);
								}
							};
						});
						break;
					case 1:
						popupPanel1.methodAfterEquip = () =>
							{
								popupSequencers.OpenPopupInSequence();
							};
						popupPanel1.SetPopupForPayBuyEquipButton ("You got AKM on Rent for 1 Hour.", "AKM", true, true, true, false, false, "GunImage/");
						GiftGuns("AKM",60);
						popupPanel1.OpenPopup ();
						break;
					case 2:
						popupPanel1.SetAtlasPopupValue ("You received 500 Cash & 50 Gold.", "Popup/CashGold", true, true, false, true,"OK");
						popupPanel1.methodAfterOk = () => 
							{
								cashAnim.StartAnimation();
								DataManager.Instance.Gamedata.Cash += 500;
								goldAnim.StartAnimation();
								DataManager.Instance.Gamedata.Gold += 50;
								// Day 2 hands the follow-up to the news feed third day bonus after
								// 0.3 s instead of resuming the popup sequence here.
								this.InvokeAction(newsFeedUiPanel.ThirdDayDailyBonus, 0.3f);
							};
						popupPanel1.OpenPopup ();
						break;
					case 3:
						if (DataManager.Instance.Gamedata.playerProfile.hasPropackPurchased)
						{
							popupPanel1.methodAfterOk = () => 
								{
									popupSequencers.OpenPopupInSequence();
								};
							popupPanel1.SetAtlasPopupValue ("Congratulations, You received 5 Med-kits.", "Popup/MedKit", true, true, false, true,"Collect");
							DataManager.Instance.Gamedata.MedKit += 5;
							popupPanel1.OpenPopup ();
						}
						else
						{
							popupPanel1.SetAtlasPopupValue ("Congratulations, You received Pro-Pack for 30 Minutes.", "Popup/Propack", true, true, false, true,"Activate Now");
							popupPanel1.methodAfterOk = () => {
								propackAnim.StartAnimation();
								dailybonusPropack = true;
								propackTimer.PropackTimeADD(30f);
								popupSequencers.OpenPopupInSequence();
							};
							popupPanel1.OpenPopup ();
						}
						break;
					case 4:
						popupPanel1.methodAfterOk = () => 
							{
								this.InvokeAction(newsFeedUiPanel.FifthDayDailyBonus, 0.3f);
							};
						popupPanel1.SetAtlasPopupValue ("Congratulations, You received a FREE weapon upgrade.", "Popup/GunUpgrade", true, true, false, true,"Upgrade Now");
						DataManager.Instance.Gamedata.FreeGunUpgrade++;
						popupPanel1.OpenPopup ();
						break;
					case 5:
						popupPanel1.methodAfterOk = () => 
							{
								popupSequencers.OpenPopupInSequence();
							};
						popupPanel1.SetAtlasPopupValue ("You received 10 Grenades.", "Popup/Grenade", true, true, false, true,"Collect");
						OnWeaponAmmoPurchased("FragGrenade", 10);
						popupPanel1.OpenPopup ();
						break;
					case 6:
						// The rented gun is the recommended item for the next level, or the second
						// special gun when no recommendation comes back; the recommendation widget
						// is hidden while the popup opens and then shown again.
						string itemNameRC = MainMenuRecommendItem.Instance.SetRecommendedItem (DataManager.Instance.Gamedata.Level + 1,null,true);
						if (itemNameRC == null)
							itemNameRC = DataManager.Instance.specialGunName [1];
						popupPanel1.methodAfterEquip = () =>
							{
								popupSequencers.OpenPopupInSequence();
							};
						popupPanel1.SetPopupForPayBuyEquipButton ("You got " + itemNameRC + " on Rent for 1 Hour.", itemNameRC, true, true, true, false, false, "GunImage/");
						GiftGuns(itemNameRC,60);
						mainmenuRecommendItem.gameObject.SetActive(false);
						popupPanel1.OpenPopup ();
						mainmenuRecommendItem.gameObject.SetActive(true);
						break;
					case 7:
						popupPanel1.methodAfterOk = () => 
							{
								xpAnim.StartAnimation();
								xpandBonusTimer.ActiveXPBonus (120f,true);
								popupSequencers.OpenPopupInSequence();
							};
						popupPanel1.SetAtlasPopupValue ("Congratulations, You got 150% EXP Boost for 2 Hour.", "Popup/Exp", true, true, false, true,"Activate Now");
						popupPanel1.OpenPopup ();
						break;
					case 8:
						popupPanel1.methodAfterOk = () => 
							{	
								cashAnim.StartAnimation();
								DataManager.Instance.Gamedata.Cash += 750;
								goldAnim.StartAnimation();
								DataManager.Instance.Gamedata.Gold += 75;
								popupSequencers.OpenPopupInSequence();
							};
						popupPanel1.SetAtlasPopupValue ("You received 750 Cash & 75 Gold.", "Popup/CashGold", true, true, false, true,"OK");
						popupPanel1.OpenPopup ();
						break;
					case 9:
						popupPanel1.methodAfterOk = () => 
							{
								popupSequencers.OpenPopupInSequence();
							};
						popupPanel1.SetAtlasPopupValue ("You received 5 Med-kits & 5 Remoter.", "Popup/MedkitRemoter", true, true, false, true,"Collect");
						OnWeaponAmmoPurchased("RemoteC4", 5);
						DataManager.Instance.Gamedata.MedKit += 5;
						popupPanel1.OpenPopup ();
						break;
					case 10:
						string itemNameWRC = MainMenuRecommendItem.Instance.SetRecommendedItem (DataManager.Instance.Gamedata.Level + 1, null, true);
						if (itemNameWRC == null)
							itemNameWRC = DataManager.Instance.specialGunName [1];
						popupPanel1.methodAfterEquip = () =>
							{
								popupSequencers.OpenPopupInSequence();
							};
						popupPanel1.SetPopupForPayBuyEquipButton ("You got " + itemNameWRC + " on Rent for 1 Hour.", itemNameWRC, true, true, true, false, false, "GunImage/");
						GiftGuns(itemNameWRC,60);
						mainmenuRecommendItem.gameObject.SetActive(false);
						popupPanel1.OpenPopup ();
						mainmenuRecommendItem.gameObject.SetActive(true);
						break;
					case 11:
						popupPanel1.SetAtlasPopupValue ("You received 1000 Cash & 100 Gold.", "Popup/CashGold", true, true, false, true,"OK");
						popupPanel1.methodAfterOk = () => 
							{
								cashAnim.StartAnimation();
								DataManager.Instance.Gamedata.Cash += 1000;
								goldAnim.StartAnimation();
								DataManager.Instance.Gamedata.Gold += 100;
								popupSequencers.OpenPopupInSequence();
							};
						popupPanel1.OpenPopup ();
						break;
					case 12:
						if (DataManager.Instance.Gamedata.playerProfile.hasPropackPurchased)
						{
							popupPanel1.methodAfterOk = () => 
								{
									popupSequencers.OpenPopupInSequence();
								};
							popupPanel1.SetAtlasPopupValue ("Congratulations, You received 5 Remoter.", "Popup/Remoter", true, true, false, true,"Collect");
							OnWeaponAmmoPurchased("RemoteC4",5);
							popupPanel1.OpenPopup ();
						}
						else
						{
							popupPanel1.SetAtlasPopupValue ("Congratulations, You received Pro-Pack for 30 Minutes.", "Popup/Propack", true, true, false, true,"Activate Now");
							popupPanel1.methodAfterOk = () => {
								propackAnim.StartAnimation();
								dailybonusPropack = true;
								propackTimer.PropackTimeADD(30);
								popupSequencers.OpenPopupInSequence();
							};
							popupPanel1.OpenPopup ();
						}
						break;
					case 13:
						popupPanel1.methodAfterOk = () => 
							{
								popupSequencers.OpenPopupInSequence();
							};
						popupPanel1.SetAtlasPopupValue ("Congratulations, You received 2 FREE weapon upgrade.", "Popup/GunUpgrade", true, true, false, true,"Upgrade Now");
						DataManager.Instance.Gamedata.FreeGunUpgrade+=2;
						popupPanel1.OpenPopup ();
						break;
					case 14:
						popupPanel1.methodAfterEquip = () =>
							{
								popupSequencers.OpenPopupInSequence();
							};
						popupPanel1.SetPopupForPayBuyEquipButton ("You got Special Twin Barrel on Rent for 1 Day.", "SpecialTwinBarrel", true, true, true, false, false, "GunImage/");
						// GiftGuns takes minutes, so 1440 rents the gun for one day.
						GiftGuns("SpecialTwinBarrel",1440);
						popupPanel1.OpenPopup ();
						break;
					case 15:
						popupPanel1.SetAtlasPopupValue ("Congratulations, You got 200% EXP Boost for 1 Day.", "Popup/Exp", true, true, false, true,"Activate Now");
						popupPanel1.methodAfterOk = () => 
							{
								xpAnim.StartAnimation();
								xpandBonusTimer.ActiveXPBonus (1440f,false);
								popupSequencers.OpenPopupInSequence();
							};
						popupPanel1.OpenPopup ();
						break;
					case 16:
						popupPanel1.SetAtlasPopupValue ("You received 1500 Cash & 150 Gold.", "Popup/CashGold", true, true, false, true,"OK");
						popupPanel1.methodAfterOk = () => 
							{
								cashAnim.StartAnimation();
								DataManager.Instance.Gamedata.Cash += 1500;
								goldAnim.StartAnimation();
								DataManager.Instance.Gamedata.Gold += 150;
								popupSequencers.OpenPopupInSequence();
							};
						popupPanel1.OpenPopup ();
						break;
					case 17:
						popupPanel1.methodAfterOk = () => 
							{
								popupSequencers.OpenPopupInSequence();
							};
						popupPanel1.SetAtlasPopupValue ("You received 5 Med-kits, 5 Remoter & 5 Grenades.", "Popup/RemoterGrenadeMedkit", true, true, false, true,"Collect");
						OnWeaponAmmoPurchased("RemoteC4", 5);
						OnWeaponAmmoPurchased("FragGrenade", 5);
						DataManager.Instance.Gamedata.MedKit += 5;
						popupPanel1.OpenPopup ();
						break;
					case 18:
						if (DataManager.Instance.Gamedata.playerProfile.hasPropackPurchased)
						{
							popupPanel1.methodAfterEquip = () =>
								{
									popupSequencers.OpenPopupInSequence();
								};
							popupPanel1.SetPopupForPayBuyEquipButton ("You got Special TsKIB S00 SVU on Rent for 1 hour.", "SpecialTsKIBS00SVU", true, true, true, false, false, "GunImage/");
							GiftGuns("SpecialTsKIBS00SVU",60);
							popupPanel1.OpenPopup ();
						}
						else
						{
							popupPanel1.SetAtlasPopupValue ("Congratulations, You received Pro-Pack for 3 Hours.", "Popup/Propack", true, true, false, true,"Activate Now");
							popupPanel1.methodAfterOk = () => 
								{
									propackAnim.StartAnimation();
									dailybonusPropack = true;
									propackTimer.PropackTimeADD(180f);
									popupSequencers.OpenPopupInSequence();
								};
							popupPanel1.OpenPopup ();
						}
						break;
					case 19:
						string itemName = MainMenuRecommendItem.Instance.SetRecommendedItem (DataManager.Instance.Gamedata.Level + 1, null, true);
						if (itemName == null)
							itemName = DataManager.Instance.specialGunName [1];
						popupPanel1.methodAfterEquip = () =>
							{
								popupSequencers.OpenPopupInSequence();
							};
						popupPanel1.SetPopupForPayBuyEquipButton ("You got " + itemName + " on Rent for 1 Hour.", itemName, true, true, true, false, false, "GunImage/");
						// Same recommendation fallback as days 6 and 10, rented for 180 minutes.
						GiftGuns(itemName,180);
						mainmenuRecommendItem.gameObject.SetActive(false);
						popupPanel1.OpenPopup ();
						mainmenuRecommendItem.gameObject.SetActive(true);
						break;
					}
					// Runs after every day, including any index no case matches: the gift panel's
					// parent is hidden and data saved.
					dailyGiftController.gameObject.transform.parent.gameObject.SetActive (false);
					DataManager.Instance.SaveGameData (false);
				
				});
		}

		/// <summary>
		/// Registers the 10 entry reward table with day indices 0 to 9; every case opens its popup
		/// with OpenPopup(true), and each popup callback resumes the popup sequence.
		/// </summary>
		void DB10Days()
		{
			///Daily Gift
			dailyGiftController.Start(day =>
				{
					switch (day)
					{
					case 0:
						popupPanel1.methodAfterOk = () => 
							{
								popupSequencers.OpenPopupInSequence();
							};
						popupPanel1.SetAtlasPopupValue ("You received 10 Med-kits.", "Popup/MedKit", true, true, false, true,"Collect");
						DataManager.Instance.Gamedata.MedKit += 10;
						popupPanel1.OpenPopup (true);
						break;
					case 1:
						popupPanel1.SetAtlasPopupValue ("You received 200 Cash & 20 Gold.", "Popup/CashGold", true, true, false, true,"OK");
						popupPanel1.methodAfterOk = () => 
							{
								cashAnim.StartAnimation();
								DataManager.Instance.Gamedata.Cash += 200;
								goldAnim.StartAnimation();
								DataManager.Instance.Gamedata.Gold += 20;
								popupSequencers.OpenPopupInSequence();
							};
						popupPanel1.OpenPopup (true);
						break;
					case 2:
						popupPanel1.methodAfterOk = () => 
							{
								popupSequencers.OpenPopupInSequence();
							};
						popupPanel1.SetAtlasPopupValue ("You received 5 Grenades.", "Popup/Grenade", true, true, false, true,"Collect");
						OnWeaponAmmoPurchased("FragGrenade", 5);
						popupPanel1.OpenPopup (true);
						break;
					case 3:
						popupPanel1.methodAfterEquip = () =>
							{
								popupSequencers.OpenPopupInSequence();
							};
						popupPanel1.SetPopupForPayBuyEquipButton ("You got SpecialTwinBarrel on Rent for 1 Hour.", "SpecialTwinBarrel", true, true, true, false, false, "GunImage/");
						GiftGuns("SpecialTwinBarrel",1440);
						popupPanel1.OpenPopup (true);
						break;
					case 4:
						popupPanel1.SetAtlasPopupValue ("You received 400 Cash & 40 Gold.", "Popup/CashGold", true, true, false, true,"OK");
						popupPanel1.methodAfterOk = () => 
							{
								cashAnim.StartAnimation();
								DataManager.Instance.Gamedata.Cash += 400;
								goldAnim.StartAnimation();
								DataManager.Instance.Gamedata.Gold += 40;
								popupSequencers.OpenPopupInSequence();
							};
						popupPanel1.OpenPopup (true);
						break;
					case 5:
						popupPanel1.methodAfterOk = () => 
							{
								popupSequencers.OpenPopupInSequence();
							};
						popupPanel1.SetAtlasPopupValue ("You received 5 Remoter.", "Popup/Remoter", true, true, false, true,"Collect");
						// Goes through OnWeaponAmmoPurchased, so the upgrader, saved ammo and the
						// purchase event all see the added remoters.
						OnWeaponAmmoPurchased("RemoteC4", 10);
						popupPanel1.OpenPopup (true);
						break;
					case 6:
						popupPanel1.SetAtlasPopupValue ("Congratulations, You got 150% EXP Boost for 1 day.", "Popup/Exp", true, true, false, true,"Activate Now");
						popupPanel1.methodAfterOk = () => 
							{
								xpAnim.StartAnimation();
								xpandBonusTimer.ActiveXPBonus (1440f,true);
								popupSequencers.OpenPopupInSequence();
							};
						popupPanel1.OpenPopup (true);
						break;
					case 7:
						popupPanel1.SetAtlasPopupValue ("You received 500 Cash & 50 Gold.", "Popup/CashGold", true, true, false, true,"OK");
						popupPanel1.methodAfterOk = () => 
							{
								cashAnim.StartAnimation();
								DataManager.Instance.Gamedata.Cash += 500;
								goldAnim.StartAnimation();
								DataManager.Instance.Gamedata.Gold += 50;
								popupSequencers.OpenPopupInSequence();
							};
						popupPanel1.OpenPopup (true);
						break;
					case 8:
						if (DataManager.Instance.Gamedata.playerProfile.hasPropackPurchased)
						{
							popupPanel1.methodAfterOk = () => 
								{
									popupSequencers.OpenPopupInSequence();
								};
							popupPanel1.SetAtlasPopupValue ("Congratulations, You received 10 Med-Kits.", "Popup/MedKit", true, true, false, true,"Collect");
							DataManager.Instance.Gamedata.MedKit += 10;
							popupPanel1.OpenPopup (true);
						}
						else
						{
							popupPanel1.SetAtlasPopupValue ("Congratulations, You received Pro-Pack for 30 Minutes.", "Popup/Propack", true, true, false, true,"Activate Now");
							popupPanel1.methodAfterOk = () => {
								propackAnim.StartAnimation();
								dailybonusPropack = true;
								propackTimer.PropackTimeADD(240f);
								popupSequencers.OpenPopupInSequence();
							};
							popupPanel1.OpenPopup (true);
						}
						break;
					case 9:
						popupPanel1.methodAfterOk = () => 
							{
								popupSequencers.OpenPopupInSequence();
							};
						popupPanel1.SetAtlasPopupValue ("Congratulations, You received a FREE weapon upgrade.", "Popup/GunUpgrade", true, true, false, true,"Upgrade Now");
						DataManager.Instance.Gamedata.FreeGunUpgrade++;
						popupPanel1.OpenPopup (true);
						break;
					}
					// As in the 20 entry table, the gift panel is hidden and data saved whatever
					// day arrived.
					dailyGiftController.gameObject.transform.parent.gameObject.SetActive (false);
					DataManager.Instance.SaveGameData (false);

				});
		}

		public void GiftGuns(string gunName , float time ,bool crateGiftGun = false)
		{
			// A gun not yet unlocked is added to both the unlocked and rented lists and given an
			// expiry of now plus time minutes, in UTC.
			if (!DataManager.Instance.Gamedata.Unlockgun.Contains(gunName))
			{
				DataManager.Instance.Gamedata.Unlockgun.Add(gunName, true);
				DataManager.Instance.Gamedata.RentgunsList.Add(gunName, true);
				if (crateGiftGun)
				{
					cratePanelScript.cratePopUp.SetSpriteMessage(cratePanelScript.cratePopUp.FindGiftGunsName(gunName) + " for " + time + " minutes.", cratePanelScript.cratePopUp.FindGiftGunsSprite(gunName));
				}
				TimerConnection.Instance.UnlockItem(gunName, DateTime.UtcNow.AddMinutes(time));
			}
			else
			{
				// An already unlocked gun is swapped for a random locked one from the rent list
				// for crate gifts or the special list otherwise. The recursion repeats until a
				// pick lands on a locked name, so with four names and one locked each try has a
				// one in four chance, and nothing is granted when none are locked.
				if (crateGiftGun)
				{
					if (HasLockedGun(DataManager.Instance.rentGunName))
						GiftGuns(DataManager.Instance.rentGunName[UnityEngine.Random.Range(0,DataManager.Instance.rentGunName.Count)], time, true);
				}
				else if (HasLockedGun(DataManager.Instance.specialGunName))
					GiftGuns(DataManager.Instance.specialGunName[UnityEngine.Random.Range(0,DataManager.Instance.specialGunName.Count)], time, false);
			}
		}

		/// <summary>
		/// Returns true at the first name missing from the unlocked guns; an empty sequence gives
		/// false.
		/// </summary>
		private bool HasLockedGun(IEnumerable<string> gunNames)
		{
			foreach (string name in gunNames)
			{
				if (!DataManager.Instance.Gamedata.Unlockgun.Contains(name))
					return true;
			}
			return false;
		}
        /// <summary>
        /// Starts the scene load only after the loading screen's 0.1 s fade callback, then waits in
        /// a MEC coroutine for the player prefab.
        /// </summary>
        public void LoadSceneForGamePlay(string sceneName, System.Action actionAfterSceneLoad = null)
        {
            StartScreenUIManager.Instance.EnableLoadingScreen(true, null, 0.1f,0.1f, () =>
                {
                    Timing.RunCoroutine(LoadSceneAfterPlayerLoads(sceneName, actionAfterSceneLoad));
                });
        }

		IEnumerator<float> LoadingOnlinePrefab()
		{
			// Waits 1.2 s, then starts loading the player prefab and waits until it reports
			// loaded; nothing follows, so starting that load is all it does.
			yield return Timing.WaitForSeconds(1.2f);
			PrefabManager.Instance.LoadPlayerPrefab ();
			while (!PrefabManager.Instance.playerPrefabLoaded) {
				yield return 0f;
				yield return 0f;
			}
		}

        IEnumerator<float> LoadSceneAfterPlayerLoads(string sceneName, System.Action actionAfterSceneLoad = null)
        {
			PrefabManager.Instance.LoadPlayerPrefab ();
			// Checks the loaded flag after every second yield until the prefab is ready; the scene
			// load and the optional action follow, with the action running right after
			// Utility.LoadScene returns.
			while (!PrefabManager.Instance.playerPrefabLoaded) {
				yield return 0f;
				yield return 0f;
			}
            Utility.LoadScene(sceneName, false);
            if (actionAfterSceneLoad != null)
                actionAfterSceneLoad();
        }
		/// <summary>
		/// The signature for ammo purchase listeners; count defaults to 1 when a caller omits it.
		/// </summary>
		public delegate void WeaponAmmoPurchased(string weaponName, int count = 1);
		#endregion
	}
}
