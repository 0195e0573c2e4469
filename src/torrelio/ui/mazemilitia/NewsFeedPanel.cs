/*
 * Drives the main menu's news feed panel: a carousel of slide images with next and previous
 * wraparound, and a list of actionable notifications rebuilt from current player data. Enabling
 * the panel loads the sprite atlas, resets the slider and the per-refresh caps, then runs the ten
 * notification checks in case order. Each passing check instantiates a prefab row whose button
 * logs an analytics click and performs an action, and most actions rebuild the list afterwards.
 * Helper searches fill shared lists and fields (unlockGun, rentGun, upgradeGun, canUpgradeGun)
 * that both the feed and the daily-bonus popups read.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using Facebook.Unity;
using Gameplaycode = Ixnenor.MazeMilitia.Gameplaycode;

namespace torrelio.ui.mazemilitia
{
	public class NewsFeedPanel : MonoBehaviour {

		// VARIABLES DECLARATION STARTS HERE

		public int unlockGuns = 2;
		/// <summary>
		/// The same kind of cap, applied to rent rows in case 8.
		/// </summary>
		public int rentGuns = 2;

		/// <summary>
		/// Candidate gun names refilled by FindUnlockableItem and FindRentItem. The notification
		/// button closures index into these lists when clicked, not when the row is built.
		/// </summary>
		List<string> unlockGun = new List<string>();
		List<string> rentGun = new List<string>();

		public GameObject[] slidePanel;					//panel for Slider
		public Transform content;						//Contains the notifications 
		public GameObject notificationPrefab;			//notification prefab
		public Image[] panelSlider;						// Slider panel bottom sliding buttons
		public Image selecterSliderImage;				// Button to slide
		private int _sliderNo;							//Slider panel Number
		private int _notification;						//notification number
		/// <summary>
		/// Scratch values overwritten by each search. upgradeGun is the exception: the upgrade
		/// buttons read it when clicked.
		/// </summary>
		WeaponCategory weaponCategory;					//Weapon Category
		GunWeaponUpgrader weaponUpgrader;				//Weapon Upgrader script object
		string upgradeGun ;								//Gun to Upgrade
		Atlas newsFeedAtlas;
		/// <summary>
		/// Result of the free-upgrade search in FifthDayDailyBonus, written by CheckUpgradeGun.
		/// </summary>
		string canUpgradeGun = string.Empty;

		// VARIABLES DECLARATION ENDS HERE

		//called when the script becomes enabled
		void OnEnable()
		{
			Gameplaycode.Analytics.LogScreenView ("NewsFeed");
			// The atlas must be loaded before onRefreshConditions runs, because every notification
			// row takes its icon from it. OnDisable removes it by the same path.
			newsFeedAtlas = AtlasManager.Instance.LoadAtlasAtPath("GUI/NewsFeed");

			_sliderNo = 0;
			// Restores the per-refresh caps that cases 3 and 8 may have lowered the last time the
			// panel was open.
			rentGuns = 2;
			unlockGuns = 2;
			SlideMovement(_sliderNo);
			onRefreshConditions ();


		}
		// called when script becomes disable
		void OnDisable()
		{
			AtlasManager.Instance.RemoveAtlas("GUI/NewsFeed");
			// Clearing rentGun matters because FindRentItem appends to it rather than replacing
			// it.
			unlockGun.Clear ();
			rentGun.Clear ();
			upgradeGun = string.Empty;

			// Slide 0 is skipped to match SlideMovement, which never loads a resource sprite for
			// it.
			for(int i=0;i< slidePanel.Length;i++)
			{
				if (i > 0) {
					MainMenuManager.Instance.UnloadResourceImage (slidePanel [i].GetComponent<Image> ());
				}
			}

		}

		//called when the news feed update the notification
		void onRefreshConditions()
		{
			// to destroy old notification
			for(int i=0;i< content.childCount;i++)
			{
				// Destroy is deferred until the end of the frame, so childCount stays fixed during
				// this loop and every old row is removed.
				Destroy(content.GetChild(i).gameObject);
			}
			//loop to instantioat the notification
			//ever time the refresh all ojects are reset
			for(int i=0; i< 10;i++)
			{
				// Cases run 0 through 9 in order, and each new row goes last, so the feed order
				// follows the case numbers. For example, a Facebook row always comes before a
				// pro-pack row.
				_notification = i;
				CheckAllConditions ();
			}
		}

		// called to slide the panel
		void SlideMovement( int _number)
		{
			for(int i=0; i < slidePanel.Length; i++)
			{
				// Exactly one panel ends up active. The chosen panel loads its background by index
				// (slide 2 loads "loadinScreenBg3"), and every other non-zero slide unloads its
				// sprite.
				if (_number == i) {
					if (i > 0) {
						MainMenuManager.Instance.LoadSprite (slidePanel [i].GetComponent<Image> (), "loadinScreenBg" + (i + 1));
					}
					slidePanel [i].SetActive (true);
					// The selector is reparented under the chosen bottom button. Resetting its
					// scale and local position after the loop centres it there at unit size.
					selecterSliderImage.transform.parent = panelSlider [i].transform;
				}
				else
				{
					if (i > 0) {
						MainMenuManager.Instance.UnloadResourceImage (slidePanel [i].GetComponent<Image> ());
					}
					slidePanel[i].SetActive(false);
				}
			}
			selecterSliderImage.transform.localScale =Vector3.one;
			selecterSliderImage.transform.localPosition = Vector3.zero;
		}

		// instatiate the notification
		void NotificationInstantiat(string _heading, string _description, UnityAction method, string spriteName, string buttonText = "<size= 15>Go</size>",bool watchIcon = false)
		{

			// The prefab's children are addressed by index: 0 is the heading text, 1 the
			// description text, 2 the action button (its child 0 is the label, child 1 the watch
			// icon), and 3 the icon image. Reordering the prefab's children breaks these lookups.
			GameObject tempObj = Instantiate (notificationPrefab,content,false);
			tempObj.transform.SetAsLastSibling ();
			tempObj.transform.GetChild (0).GetComponent<Text> ().text = _heading;
			tempObj.transform.GetChild (1).GetComponent<Text> ().text = _description;
			tempObj.transform.GetChild (2).GetComponent<Button> ().onClick.AddListener (method);
			tempObj.transform.GetChild (2).transform.GetChild (0).GetComponent<Text> ().text = buttonText;
			// watchIcon shows the small icon on the button; cases 1, 2 and 9 pass true.
			tempObj.transform.GetChild (2).transform.GetChild (1).GetComponent<Image> ().gameObject.SetActive (watchIcon);

			newsFeedAtlas.AssignSprite (tempObj.transform.GetChild (3).GetComponent<Image> (), spriteName);
		}


		// Social Media Button									
		public void FacebookButtonClicked()
		{
			// Each social and web button opens an external page and logs a feed-item click tagged
			// with that page's name.
			Application.OpenURL("https://www.facebook.com/examplegamepage/");
			Gameplaycode.Analytics.LogFeedItemClick ("FacebookPage");
		}

		public void InstagramButtonCalled()
		{
			Application.OpenURL("https://www.instagram.com/examplegamepage/");
			Gameplaycode.Analytics.LogFeedItemClick ("InstagramPage");
		}
		public void ForumButtonClicked(){
			Application.OpenURL("https://www.game.example/community/");
			Gameplaycode.Analytics.LogFeedItemClick ("ForumPage");
		}
		public void GameWebsiteButtonClicked(){
			Application.OpenURL("https://www.game.example");
			Gameplaycode.Analytics.LogFeedItemClick ("GameWebsite");
		}
		public void YoutubeChannelButtonClicked(){
			Application.OpenURL("https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID");
			Gameplaycode.Analytics.LogFeedItemClick ("YoutubeChannel");
		}
		public void SupportButtonClicked(){
			Application.OpenURL("https://www.game.example/support/");
			Gameplaycode.Analytics.LogFeedItemClick ("SupportPage");
		}
		
		
		//enable the game object
		public void OnEnableUI()
		{
			gameObject.SetActive(true);
		}
		
		//disable the game object
		public void OnDisableUI()
		{
			// Deactivating triggers OnDisable, which unloads the atlas and clears the lists; the
			// rows are also destroyed here.
			gameObject.SetActive(false);

			for(int i=0;i< content.childCount;i++){
				Destroy(content.GetChild(i).gameObject);
			}


		}

		//method called when clikced on next button
		public void NextSlide()
		{
			// Wraps around: with three slides, Next from slide 2 returns to 0.
			if (_sliderNo < slidePanel.Length - 1) {
				_sliderNo++;
				SlideMovement (_sliderNo);
			} else {
				_sliderNo = 0;
				SlideMovement (_sliderNo);
			}
		}

		// called when ckicked on the Previous Button
		public void PreviousSlide()
		{
			// Wraps the other way: with three slides, Previous from slide 0 goes to 2.
			if (_sliderNo > 0)
			{
				_sliderNo--;
				SlideMovement(_sliderNo);
			}else
			{
				_sliderNo = slidePanel.Length - 1;
				SlideMovement (_sliderNo);
			}
		}

		// when back button clicked
		public void BackButton()
		{
			// Hiding the panel and returning to the main menu happen inside the fader callback.
			ScreenFader.Instance.StartFadeInOut (0.1f, 0.5f, null, () => {
				OnDisableUI ();
				MainMenuManager.Instance.EnableInUi ();
				MainMenuManager.Instance.mainMenuHeading.gameObject.SetActive (true);
			});
		}


		/// <summary>
		/// Handles only the case held in _notification, so onRefreshConditions must set that field
		/// first. Each case adds zero or more rows, and any value outside 0 to 9 adds none.
		/// </summary>
		void CheckAllConditions()
		{
			switch(_notification)
			{

			case 0:
				//checking if the player is login through FB
				if (!FB.IsLoggedIn) {
					// Shown only while the Facebook SDK reports no logged-in user. The button
					// fades, starts the profile panel's Facebook connect, then hides this panel.
					NotificationInstantiat ("<size= 12>Want To Login Facebook</size>",
											"<size= 11>If you want to syncronize your score with FB than login.</size>",
											() => 
												{
											Gameplaycode.Analytics.LogFeedItemClick ("FBConnect");
													ScreenFader.Instance.StartFadeInOut (0.1f, 0.5f, null, 
														() => {
															MainMenuManager.Instance.profilePanel.FBConnectButtonPressed();
															OnDisableUI ();
														});
												},
											"Facebook", "<size= 12>Connect</size>");
				}
				break;

			case 1:
				//checked the propack is activated or not
				//if not then show up to force player to avail it
				if (!DataManager.Instance.Gamedata.playerProfile.hasProPackActivated && !DataManager.Instance.Gamedata.playerProfile.hasPropackPurchased) {
					// Offered only when the pro-pack is neither active nor purchased. After
					// activation the feed is rebuilt, so the row reflects the new state.
					NotificationInstantiat ("<size= 12>You need to Activate Pro-Pack</size>", 
						"<size= 11>If you want to benefit like Glasses,Gun pickup, Armour, Mask.</size>", 
						() => {
						Gameplaycode.Analytics.LogFeedItemClick ("ActivatePropack");
							MainMenuManager.Instance.propackTimer.OnProPackActivated ();
							onRefreshConditions ();
						}, "ProPack", "<size= 15>    Get</size>",true);
				}
				break;

			case 2:
				//cheking the XPpoint booster is activated or not
				//if not then show up to force player to avail it
				if (!DataManager.Instance.Gamedata.playerProfile.hasXp150BoostActivated) {
					// Offered while the XP boost flag is off; the button activates it through the
					// bonus timer and then rebuilds the feed.
					NotificationInstantiat ("<size= 12>You need to Activate XP Boost</size>", 
						"<size= 11>If you want earn more XP than Activate XP Boost.</size>", 
						() => {
						Gameplaycode.Analytics.LogFeedItemClick ("ActivateXPBooster");
							MainMenuManager.Instance.xpandBonusTimer.onActivatedButtonClicked ();
							onRefreshConditions ();
						}, "XP", "<size= 15>    Get</size>",true);
				}
				break;

			case 3:

				//check gun List 
				//if any gun is available at the current level then it shows up to unlock it
				FindUnlockableItem ();
				// Rows are taken from the end of the list: with candidates [A, B, C] and a cap of
				// 2, rows for C and then B are created.
				if (unlockGun.Count > 0) {
					if (unlockGun.Count < unlockGuns) {
						unlockGuns = unlockGun.Count;
					}
					for (int i = 0; i < unlockGuns; i++) {
						// the reason for this loop if one gun is unlcok then the collectin updated yet so using two parameter
						// i and temep which can work for first loop or second loop
						int temp = i;
						// temp gives each closure its own copy of the index; capturing i directly
						// would leave every button with the loop's final value.
						NotificationInstantiat ("<size= 12>" + unlockGun [(unlockGun.Count - (i + 1))] + " to unlock</size>", 
							"<size= 11>New weapon is now ready to be unlocked. Go to the armoury now.</size>", 
							() => {
							Gameplaycode.Analytics.LogFeedItemClick ("UnlockGun");
								goToDirectGunSelect (unlockGun [(unlockGun.Count - (temp + 1))]);
							}, "GunUnlock");
					}
				}
				break;

			case 4:
				// Upgrade gun check based on the Primary  and secondary gun 
				//if not available then the all active gun
				upgradeGun = string.Empty;
				// Searches the primary gun first, then the secondary, then the unlocked list from
				// its last entry backwards. The first gun that passes ends the search, so at most
				// one upgrade row appears.
				FindUpgradeItem (DataManager.Instance.Gamedata.equipedPrimaryGunName);
				if (!string.IsNullOrEmpty (upgradeGun)) {
					NotificationInstantiat ("<size= 12>" + upgradeGun + " to upgrade</size>", 
						"<size= 11>New weapon is now ready to be upgraded. Go to the armoury now.</size>", 
						() => {
							// The closure reads the upgradeGun field when clicked, so it opens
							// whichever name that field holds at that moment.
							Gameplaycode.Analytics.LogFeedItemClick ("UpgradeGun");
							goToDirectGunSelect (upgradeGun);
						}, "GunUpgrade");
				}else{
					if (string.IsNullOrEmpty (upgradeGun)) {
						FindUpgradeItem (DataManager.Instance.Gamedata.equipedSecondaryGunName);
						if (!string.IsNullOrEmpty (upgradeGun)) {
							NotificationInstantiat ("<size= 12>" + upgradeGun + " to upgrade</size>", 
								"<size= 11>New weapon is now ready to be upgraded. Go to the armoury now.</size>", 
								() => {
									Gameplaycode.Analytics.LogFeedItemClick ("UpgradeGun");
									goToDirectGunSelect (upgradeGun);
								}, "GunUpgrade");
						}
					}
					if (string.IsNullOrEmpty (upgradeGun)) {
						for (int i = 0; i < DataManager.Instance.Gamedata.Unlockgun.Count; i++) {
							FindUpgradeItem (DataManager.Instance.Gamedata.Unlockgun [(DataManager.Instance.Gamedata.Unlockgun.Count - (i + 1))]);
							if (!string.IsNullOrEmpty (upgradeGun)) {
								NotificationInstantiat ("<size= 12>" + upgradeGun + " to upgrade</size>", 
									"<size= 11>New weapon is now ready to be upgraded. Go to the armoury now.</size>", 
									() => {
										Gameplaycode.Analytics.LogFeedItemClick ("UpgradeGun");
										goToDirectGunSelect (upgradeGun);
									}, "GunUpgrade");

								break;
							}
						}
					}
				}
				break;

			case 5:
				// to claim the free crate
				// check free crate status if claimed or not
				if (DataManager.Instance.Gamedata.playerProfile.haveFreeCrate) {
					NotificationInstantiat ("<size= 12>Claim Free crate</size>", 
						"<size= 11>Your Free crate is ready, Claim and earn gift.</size>", 
						() => {
						Gameplaycode.Analytics.LogFeedItemClick ("FreeCrateClaim");
							// Claims slot 1 through the crate panel, runs that slot's CrateTimer
							// claim, then rebuilds the feed.
							MainMenuManager.Instance.cratePanelScript.OnPressedClaimButton (1);
							MainMenuManager.Instance.cratePanelScript.CrateButtons [1].GetComponent<CrateTimer> ().ClaimCreate ();
							onRefreshConditions ();
						}, "FreeCrate");
				}
				break;

			case 6:
				// to buy the grenad which are low in less than 5
				// but check for the player's cash which should be not less than 50
				if (MainMenuManager.Instance.weaponUpgrader [0].ammo < 5 && DataManager.Instance.Gamedata.Cash >= 50) {
					NotificationInstantiat ("<size= 12>Your Frag-grenade ammo is low</size>", 
						"<size= 11>Kill your opponent through grenade, Buy Five Frage-grenade.</size>", 
						() => {
						Gameplaycode.Analytics.LogFeedItemClick ("GrenadeBuy");
							// Each of the five passes deducts 10 cash, saves, reports a purchase
							// of 5 FragGrenade and rebuilds the feed, so one click deducts 50 cash
							// in total.
							for (int i = 0; i < 5; i++) {
								DataManager.Instance.Gamedata.Cash -= 10;
								DataManager.Instance.SaveGameData (false);
								MainMenuManager.Instance.OnWeaponAmmoPurchased ("FragGrenade", 5);
								onRefreshConditions ();
							}
						}, "Granade");
				}
				break;

			case 7:

				// to buy the medkit which are low in less than 5
				// but check for the player's cash which should be not less than 50
				if (DataManager.Instance.Gamedata.MedKit < 5 && DataManager.Instance.Gamedata.Cash >= 50) {
					NotificationInstantiat ("<size= 12>Your Medkit ammo is low</size>", 
						"<size= 11>Encrease yoyr health and survive long time, Buy Five Medkit.</size>", 
						() => {
						Gameplaycode.Analytics.LogFeedItemClick ("MedkitBuy");
							// One click costs 10 cash and adds 5 medkits, then saves and rebuilds
							// the feed.
							DataManager.Instance.Gamedata.Cash -= 10;
							DataManager.Instance.Gamedata.MedKit += 5;
							DataManager.Instance.SaveGameData (false);
							onRefreshConditions ();
						}, "Medkit");
				}
				break;

			case 8:
				// check for the rent gun
				FindRentItem ();
				// show up
				if (rentGun.Count > 0) {
					// Capped the same way as unlock rows, but rows take names from the front of
					// the list.
					if (rentGun.Count < rentGuns) {
						rentGuns = rentGun.Count;
					}
					for (int i = 0; i < rentGuns; i++) {
						int temp = i;
						NotificationInstantiat ("<size= 12>" + rentGun [i] + " to rent</size>", 
							"<size= 11>New weapon is now ready to be rented. Go to the armoury now.</size>", 
							() => {
							Gameplaycode.Analytics.LogFeedItemClick ("RentGun");
								goToDirectGunSelect (rentGun [(temp)]);
							}, "GunRent");
					}
				}
				break;


			case 9:
				// called to main menu noifications
				// to claim the ads crate
				NotificationInstantiat ("<size= 12>Claim Ads crate</size>", 
					"<size= 11>Your Ads crate is ready, Claim and earn gift.</size>", 
					() => {
					Gameplaycode.Analytics.LogFeedItemClick ("AdCrateClaim");
						MainMenuManager.Instance.cratePanelScript.OnPressedClaimButton (2);
						onRefreshConditions ();
					}, "AdsCrate", "<size= 15>    Get</size>",true);
				break;


			}
		}
		//method to send the gun name and got to the desired gun for buy or upgrade
		void goToDirectGunSelect(string gunName)
		{
			// The gun name is passed to MainMenuRecommendItem inside the loading-screen callback.
			StartScreenUIManager.Instance.EnableLoadingScreen (true,null,0.5f,0.5f, () => {
				MainMenuRecommendItem.Instance.onNewsFeedItemClicked(gunName);
			});
		}
		// find the unlockable item
		void FindUnlockableItem()
		{
			// Starts from the weapons GetWeaponsDownAtLevel returns for the player's level and
			// removes guns already unlocked, rented or special. It then drops melee and explosive
			// weapons and any whose unlock price exceeds current cash. Except also collapses
			// duplicate names.
			int level = DataManager.Instance.Gamedata.Level;
			unlockGun = WeaponUpgradeDataHolder.Instance.GetWeaponsDownAtLevel (level);
			if (unlockGun.Count > 0) {
				unlockGun = unlockGun.Except (DataManager.Instance.Gamedata.Unlockgun.customList).ToList ();
				unlockGun = unlockGun.Except (DataManager.Instance.Gamedata.RentgunsList.customList).ToList ();
				unlockGun = unlockGun.Except (DataManager.Instance.specialGunName).ToList ();
			}
			if (unlockGun.Count > 0) {
				// The loop walks a copy, because removing from unlockGun while indexing it would
				// skip the element after each removal.
				List<string> tempgunName = unlockGun.ToList();
				for(int i=0;i<tempgunName.Count;i++)
				{
					WeaponUpgradeData unlockData = WeaponUpgradeDataHolder.Instance.GetWeaponUpgradeDataOf(tempgunName[i]);
					weaponCategory = unlockData.weaponCategory;
					 if(weaponCategory ==  WeaponCategory.Melee || weaponCategory == WeaponCategory.Explosive || 
						DataManager.Instance.Gamedata.Cash < unlockData.weaponUnlockParameters.price)
					{
						unlockGun.Remove(tempgunName[i]);	
					}
				}
			}
		}

		/// <summary>
		/// Sets upgradeGun to gunName when the gun is not rented, has a button in the gun select
		/// panel, current gold covers its next upgrade price and its upgradeLevel is at most 2. It
		/// never clears upgradeGun, so callers reset it before searching.
		/// </summary>
		void FindUpgradeItem(string gunName)
		{
			if (!DataManager.Instance.Gamedata.RentgunsList.Contains(gunName)) {
				for (int i = 0; i < MainMenuManager.Instance.gunSelectPanel.gunsButtons.Length; i++) {

					if (MainMenuManager.Instance.gunSelectPanel.gunsButtons [i].name == gunName) {
						weaponUpgrader = MainMenuManager.Instance.gunSelectPanel.gunsButtons [i].GetComponent<GunWeaponUpgrader> ();
						weaponUpgrader.LoadData ();
						if ((DataManager.Instance.Gamedata.Gold >= weaponUpgrader.GetNextUpgradeParameters ().price) && weaponUpgrader.upgradeLevel <= 2) {
							upgradeGun = gunName;
						}
					}
				}
			}
		}

		void FindRentItem()
		{
			// Collects weapons for levels 0 up to the player's level plus 2; for level 4, i runs
			// from 0 to 6.
			int level = DataManager.Instance.Gamedata.Level + 3;

			for (int i = 0; i < level; i++) {
				rentGun.AddRange (WeaponUpgradeDataHolder.Instance.GetWeaponsAtLevel (i));
			}
			if (rentGun.Count > 0) {
				// These Except calls drop unlocked, special and rented guns. They also collapse
				// duplicates left in rentGun by earlier refreshes.
				rentGun = rentGun.Except (DataManager.Instance.Gamedata.Unlockgun.customList).ToList ();
				rentGun = rentGun.Except (DataManager.Instance.specialGunName).ToList ();
				rentGun = rentGun.Except (DataManager.Instance.Gamedata.RentgunsList.customList).ToList ();


			}
			if (rentGun.Count > 0) {
				List<string> tempgunName = rentGun.ToList();
				for(int i=0;i<tempgunName.Count;i++)
				{
					WeaponUpgradeData unlockData = WeaponUpgradeDataHolder.Instance.GetWeaponUpgradeDataOf(tempgunName[i]);
					weaponCategory = unlockData.weaponCategory;
					// Filtered like unlock candidates, but against rentPrice instead of price.
					if(weaponCategory ==  WeaponCategory.Melee || weaponCategory == WeaponCategory.Explosive || 
						DataManager.Instance.Gamedata.Cash < unlockData.weaponUnlockParameters.rentPrice)
					{
						rentGun.Remove(tempgunName[i]);	
					}
				}
			}
			
		}

		//method to show the 3 conditions and according to players gold and cash is opens
		//if dialog writes you have enough gold and cash to buy a ....
		public void ThirdDayDailyBonus()
		{
			// Opens at most one popup, chosen by priority: the last unlockable gun, otherwise the
			// first unlocked gun in button order whose next upgrade gold cost is covered,
			// otherwise the last rentable gun. If nothing qualifies, no popup opens.
			string gunName =string.Empty;
			FindUnlockableItem ();
			if (unlockGun.Count > 0) {
				gunName = unlockGun[(unlockGun.Count - 1)];
				// Only in this branch does OK also advance the popup sequence; in the other
				// branches only closing does.
				MainMenuManager.Instance.popupPanel1.methodAfterOk = () => {
					goToDirectGunSelect (gunName);
					MainMenuManager.Instance.popupSequencers.OpenPopupInSequence ();
				};
				MainMenuManager.Instance.popupPanel1.methodAfterClose = () => {
					MainMenuManager.Instance.popupSequencers.OpenPopupInSequence ();
				};
				MainMenuManager.Instance.popupPanel1.SetAtlasPopupValue ("You have enough cash to buy " + gunName + ".", "GunImage/" + gunName, true, true, false, true, "OK");
				MainMenuManager.Instance.popupPanel1.okButton.transform.GetChild (0).GetComponent<Text> ().text = "Go now";
				MainMenuManager.Instance.popupPanel1.closeButton.gameObject.SetActive (true);

				MainMenuManager.Instance.popupPanel1.OpenPopup (false,true);
			}else{
				// Unlike FindUpgradeItem, this check ignores upgradeLevel.
				for (int i = 0; i < MainMenuManager.Instance.gunSelectPanel.gunsButtons.Length; i++) {
					if (DataManager.Instance.Gamedata.Unlockgun.Contains (MainMenuManager.Instance.gunSelectPanel.gunsButtons [i].name)) {
						weaponUpgrader = MainMenuManager.Instance.gunSelectPanel.gunsButtons [i].GetComponent<GunWeaponUpgrader> ();
						weaponUpgrader.LoadData ();
						if ((DataManager.Instance.Gamedata.Gold >= weaponUpgrader.GetNextUpgradeParameters ().price)) {
							gunName = MainMenuManager.Instance.gunSelectPanel.gunsButtons [i].name;
							MainMenuManager.Instance.popupPanel1.methodAfterOk = () => {
								goToDirectGunSelect (gunName);
							};
							MainMenuManager.Instance.popupPanel1.methodAfterClose = () => {
								MainMenuManager.Instance.popupSequencers.OpenPopupInSequence ();
							};
							MainMenuManager.Instance.popupPanel1.SetAtlasPopupValue ("You have enough gold to upgrade " + gunName + ".", "GunImage/" + gunName, true, true, false, true, "OK");
							MainMenuManager.Instance.popupPanel1.okButton.transform.GetChild (0).GetComponent<Text> ().text = "Go now";
							MainMenuManager.Instance.popupPanel1.closeButton.gameObject.SetActive (true);
							MainMenuManager.Instance.popupPanel1.OpenPopup (false,true);
							// Returning at the first match means only one popup is set up.
							return;
						}
					}
				}
				FindRentItem ();
				if (rentGun.Count > 0) {
					gunName = rentGun [(rentGun.Count - 1)];
					MainMenuManager.Instance.popupPanel1.methodAfterOk = () => {
						goToDirectGunSelect (gunName);
					};
					MainMenuManager.Instance.popupPanel1.methodAfterClose = () => {
						MainMenuManager.Instance.popupSequencers.OpenPopupInSequence ();
					};
					MainMenuManager.Instance.popupPanel1.SetAtlasPopupValue ("You have enough cash to rent " + gunName + ".", "GunImage/" + gunName, true, true, false, true, "OK");
					MainMenuManager.Instance.popupPanel1.okButton.transform.GetChild (0).GetComponent<Text> ().text = "Go now";
					MainMenuManager.Instance.popupPanel1.closeButton.gameObject.SetActive (true);

					MainMenuManager.Instance.popupPanel1.OpenPopup (false,true);
				}
			}

		}

		//called to go to the gun upgrade 
		public void FifthDayDailyBonus()
		{
			// Finds the first gun below upgrade level 2, checking the primary, then the secondary,
			// then unlocked guns in list order. Gold is not checked here. canUpgradeGun is cleared
			// first because CheckUpgradeGun only ever sets it.
			canUpgradeGun = string.Empty;
			CheckUpgradeGun (DataManager.Instance.Gamedata.equipedPrimaryGunName);

			if (string.IsNullOrEmpty (canUpgradeGun)) {
				CheckUpgradeGun (DataManager.Instance.Gamedata.equipedSecondaryGunName);
			}
			if (string.IsNullOrEmpty (canUpgradeGun)) {
				for (int i = 0; i < DataManager.Instance.Gamedata.Unlockgun.Count; i++) {
					// Once a gun is found, the remaining iterations do nothing.
					if (string.IsNullOrEmpty (canUpgradeGun)) {
						CheckUpgradeGun (DataManager.Instance.Gamedata.Unlockgun [i]);
					} 
				}
			}
			if (!string.IsNullOrEmpty (canUpgradeGun)) {
				MainMenuManager.Instance.popupPanel1.methodAfterOk = () => {
					goToDirectGunSelect (canUpgradeGun);
					// Sets the gun select panel's free-upgrade animation flag right after
					// navigation starts.
					MainMenuManager.Instance.gunSelectPanel.freeUpgradeFlshaAnimation = true;
				};
				MainMenuManager.Instance.popupPanel1.methodAfterClose = () => {
					MainMenuManager.Instance.popupSequencers.OpenPopupInSequence ();
				};
				MainMenuManager.Instance.popupPanel1.SetAtlasPopupValue ("You got 1 Free upgrade. You can upgrade " + canUpgradeGun + " without cost.", "GunImage/" + canUpgradeGun, true, true, false, true, "OK");
				MainMenuManager.Instance.popupPanel1.okButton.transform.GetChild (0).GetComponent<Text> ().text = "Go now";
				MainMenuManager.Instance.popupPanel1.closeButton.gameObject.SetActive (true);

				MainMenuManager.Instance.popupPanel1.OpenPopup (false,true);
			}
		}

		/// <summary>
		/// Writes canUpgradeGun as well as returning the name, and callers here test the field.
		/// Returns empty when no button matches or the gun's level is 2 or more.
		/// </summary>
		string CheckUpgradeGun(string gunName)
		{
			for (int i = 0; i < MainMenuManager.Instance.gunSelectPanel.gunsButtons.Length; i++) {

				if (MainMenuManager.Instance.gunSelectPanel.gunsButtons [i].name == gunName) {
					weaponUpgrader = MainMenuManager.Instance.gunSelectPanel.gunsButtons [i].GetComponent<GunWeaponUpgrader> ();
					weaponUpgrader.LoadData ();
					if (weaponUpgrader.upgradeLevel < 2) {
						canUpgradeGun = gunName;
						return canUpgradeGun;
					}
				}
			}
			return string.Empty;
		}
	}
}
