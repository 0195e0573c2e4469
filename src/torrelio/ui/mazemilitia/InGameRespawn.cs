/*
 * Runs the respawn screen during a match. Enabling it resets in-game event values, loads sprites
 * for unlocked guns a frame at a time, builds a scoreboard sorted by kills, and fills the top bar
 * and consumable counts from DataManager. Buying a gun with mission credits takes two steps: a
 * click shows a price popup and stores the purchase in methodAfterEquip, which only
 * OnEquipButtonClicked runs and which cancelling or disabling discards. Cash buys of grenades, C4
 * and medkits set _isDataChanged, so OnDisable saves once. lastPrimaryGun and lastSecondaryGun
 * hold the equipped gun per category and block buying the one already equipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MovementEffects;
using UnityEngine;
using UnityEngine.UI;
using Ixnenor.MazeMilitia.Gameplaycode;

namespace torrelio.ui.mazemilitia
{
    public class InGameRespawn : MonoBehaviour
    {
		[Header("Texts")]
        public Text missionCreditValueText;
		public Text playerName;
		public Text levelNo;
		public Text cashText;
		public Text goldText;
		public Text popupGunName;
		public Text currencyValue;
		public Text minusAnimationText;
		public Text[] explosiveValuesText;
		public Text killerName;
		public Text victimName;

		[Header("Buttons")]
		public Button primaryWeapons;
		public Button secondaryWeapons;
        public Button propackButton;
        
        [Header("Images")]
		public Image levelShield;
		public Image equipedImage;
		public Image killedByWeapon;
		public Slider levelSlider;
		
		[Header("Game Objects")]
		public GameObject buyPopup;
		public ScrollRect primaryWeaponObject;
		public ScrollRect secondaryWeaponObject;
		
		[Header("References")]
		public DeadInformationPanel deadInformationPanelRespawn;
        public ScoreboardPlayer scoreboardPlayerPrefab;
        public RectTransform containerTransform;
		/// <summary>
		/// Invoked by OnInGameGunPurchased when a stored gun purchase is confirmed; when it is
		/// null, nothing is called.
		/// </summary>
		public Action inGameGunPurchased;
		/// <summary>
		/// Holds the pending gun purchase built in GunBuyCommanMethod. It runs at most once,
		/// because OnEquipButtonClicked clears it after invoking it.
		/// </summary>
		public Action methodAfterEquip;
        public ProPackTimer propacktimer;

        /// <summary>
        /// Read by OnGunBuyClick; while it is false, gun clicks only log analytics. Set through
        /// SwitchWeaponAbilityChanged.
        /// </summary>
        public bool _canSwitchWeapon = true;

        /// <summary>
        /// The last-gun names are seeded from the saved equipped names in PrimaryWeaponByDefault
        /// and updated after each confirmed purchase. getGunName keeps the result of the previous
        /// FindGunNameForPopup call.
        /// </summary>
        private string lastPrimaryGun, lastSecondaryGun, getGunName;
        private WeaponCategory catagory;
        private Atlas medalSpritesAtlas;
        private List<PlayerManager> sortedPlayerList = new List<PlayerManager>();

		/// <summary>
		/// Set by any cash purchase on this screen so OnDisable saves game data; reset on each
		/// enable.
		/// </summary>
		private bool _isDataChanged;

        private void OnEnable()
		{
			_isDataChanged = false;
			InGameEvents.Instance.ResetAllValues();
			
			// Both weapon lists stay hidden until PrimaryWeaponByDefault reveals the primary list
			// after its sprites load.
			primaryWeaponObject.gameObject.SetActive(false);
			secondaryWeaponObject.gameObject.SetActive(false);

            Timing.RunCoroutine(LoadGunImages());
            // FillContainer is scheduled with a 0.5 delay instead of running here.
            this.InvokeAction(FillContainer, 0.5f);
			TopbarValuesSet();
			ExplosiveValueSet();
		}

		private void OnDisable()
		{
            // Saves only when a cash purchase happened while the screen was open.
            if (_isDataChanged)
            {
                DataManager.Instance.SaveGameData(true);
            }

            // Drops any pending gun purchase so it cannot be confirmed after the screen closes.
            OnCancelButtonClicked();

            Timing.RunCoroutine(UnloadGunImages());
            MainMenuManager.Instance.popupPanel1.OnNoButtonClicked();
            // Destroy takes effect at the end of the frame, so childCount stays fixed and indexing
            // by i reaches every scoreboard row. Clearing the rows keeps the next OnEnable from
            // adding a second set.
            for (int i = 0; i < containerTransform.childCount; i++)
            {
                Destroy(containerTransform.GetChild(i).gameObject);
            }

			MainMenuManager.Instance.UnloadResourceImage(killedByWeapon);
		}	

		/// <summary>
		/// Clones the template text under the same parent and shows it as "-value". It slides the
		/// clone to local Y -125 while fading it out over one second, then destroys it; a
		/// 200-credit purchase floats "-200".
		/// </summary>
		private void MinusMissonCoinAnimation(string value)
		{
			GameObject minus = Instantiate(minusAnimationText.gameObject, minusAnimationText.transform.parent.transform);
			minus.GetComponent<Text>().text = "-" + value;
			LeanTween.moveLocalY(minus, -125, 1).setOnStart(() =>
			{
				minus.SetActive(true);
				LeanTween.alpha(minus.GetComponent<RectTransform>(),0, 1);
			}).setOnComplete(() =>
			{
				Destroy(minus);
			});
		}

		private void TopbarValuesSet()
		{
			cashText.text = string.Empty + DataManager.Instance.Gamedata.Cash;
			goldText.text = string.Empty + DataManager.Instance.Gamedata.Gold;
			// The slider spans the experience needed at the current level. At Level 3 its maximum
			// is LevelUpValues[3], so LevelUpValues needs an entry for every reachable level.
			levelSlider.maxValue = DataManager.Instance.LevelUpValues[DataManager.Instance.Gamedata.Level];
			levelSlider.value = DataManager.Instance.Gamedata.Experience;
			medalSpritesAtlas = AtlasManager.Instance.LoadAtlasAtPath("GUI/Medal/" + MainMenuManager.Instance.GetMedalAtlasName(DataManager.Instance.Gamedata.Level));
			medalSpritesAtlas.AssignSprite(levelShield, DataManager.Instance.Gamedata.Level.ToString());
			levelNo.text = "Level  " + DataManager.Instance.Gamedata.Level;
			SetTextInUI(DataManager.Instance.Gamedata.playerProfile.playerName);
		}

		private void SetTextInUI(string name)
		{
			// Split(null) splits on whitespace, so only the first word is shown, uppercased:
			// "alpha bravo" shows "ALPHA". A name that starts with whitespace gives an empty first
			// word.
			string[] arrSplitPlayerName = name.Split(null);
			playerName.text = arrSplitPlayerName[0].ToUpper();
		}

		/// <summary>
		/// Moves the single equipped marker onto the given button, 10 units above its centre.
		/// Because there is only one marker, this also takes it off the previously marked button.
		/// </summary>
		private void EquipedImageSet(Button btnName)
		{
			equipedImage.transform.SetParent(btnName.transform);
			equipedImage.transform.localPosition = new Vector3(0f, 10, 0);
			equipedImage.transform.localScale = Vector3.one;
			equipedImage.gameObject.SetActive(true);
		}

		/// <summary>
		/// Matches by GameObject name; if no child matches, the marker stays where it was.
		/// </summary>
		private void SetFristEquipedImage(ScrollRect scrlRect,string name)
		{
			for(int i =0; i < scrlRect.content.childCount; i++)
			{
				if(scrlRect.content.GetChild(i).gameObject.name == name)
				{
					EquipedImageSet( scrlRect.content.GetChild(i).GetComponent<Button>());
				}
			}
		}
		
		private void ChangeCashText(string cash)
		{
            AudioManager.Instance.PlaySFX("Gold & Cash");
			// Counts from the shown value to the new one over one second, truncating each step to
			// an int. The current text must parse as an integer, which TopbarValuesSet ensures.
			LeanTween.value(cashText.gameObject, Convert.ToInt32(cashText.text), float.Parse(cash), 1f).setOnUpdate((float val) =>
			{
				int z = (int)val;
				cashText.text = z.ToString();
			});
		}

		private void ChangeGoldText(string gold)
		{
            AudioManager.Instance.PlaySFX("Gold & Cash");
			LeanTween.value(goldText.gameObject, Convert.ToInt32(goldText.text), float.Parse(gold), 1f).setOnUpdate((float val) =>
			{
				int z = (int)val;
				goldText.text = z.ToString();
			});
		}

		/// <summary>
		/// Parents the buy popup to the clicked gun button, 24 units below it, and shows the gun's
		/// display name and its mission-credit price.
		/// </summary>
		private void EnablePopup(Button btn,int value)
		{
			popupGunName.text = FindGunNameForPopup(btn.name);
			currencyValue.text = value.ToString();
			buyPopup.transform.SetParent(btn.transform);
			buyPopup.transform.localPosition = new Vector3(0, -24f, 0);
			buyPopup.SetActive(true);
		}
		
		/// <summary>
		/// Shows only guns whose object name is in Unlockgun and loads their "GunImage/" sprites,
		/// yielding a frame after each load; locked guns are hidden. The primary list is opened
		/// through PrimaryWeaponByDefault before the secondary list loads.
		/// </summary>
		private IEnumerator<float> LoadGunImages()
		{
			for (int i = 0; i < primaryWeaponObject.content.childCount; i++)
			{
				Transform gunObject = primaryWeaponObject.content.GetChild(i);
				if (DataManager.Instance.Gamedata.Unlockgun.Contains(gunObject.name))
				{
					gunObject.gameObject.SetActive(true);
                    MainMenuManager.Instance.LoadSprite(gunObject.GetComponent<Image>(), "GunImage/" + gunObject.name);
					yield return 0;
				}
				else
				{
					gunObject.gameObject.SetActive(false);
				}
			}
			PrimaryWeaponByDefault();

			for (int i = 0; i < secondaryWeaponObject.content.childCount; i++)
			{
				Transform gunObject = secondaryWeaponObject.content.GetChild(i);
				if (DataManager.Instance.Gamedata.Unlockgun.Contains(gunObject.name))
				{
					gunObject.gameObject.SetActive(true);
                    MainMenuManager.Instance.LoadSprite(gunObject.GetComponent<Image>(), "GunImage/" + gunObject.name);
					yield return 0;
				}
				else
				{
					gunObject.gameObject.SetActive(false);
				}
			}
		}

		private void PrimaryWeaponByDefault()
		{
			// Slides the secondary list down to -160 first. Only when that finishes does it
			// disable the primary category button, show the primary list, seed the last-gun names
			// from saved data and slide the primary list up to 70.
			LeanTween.moveLocalY(secondaryWeaponObject.gameObject, -160, 0.5f).setEase(LeanTweenType.easeOutQuad).setOnComplete(() =>
			{
				WeaponCategoryImageChange(false, true);
				primaryWeaponObject.gameObject.SetActive(true);
				
				lastPrimaryGun = DataManager.Instance.Gamedata.equipedPrimaryGunName;
				lastSecondaryGun = DataManager.Instance.Gamedata.equipedSecondaryGunName;
				
				SetFristEquipedImage(primaryWeaponObject, lastPrimaryGun);
				LeanTween.moveLocalY(primaryWeaponObject.gameObject, 70, 0.5f).setEase(LeanTweenType.easeOutQuad);
				secondaryWeaponObject.gameObject.SetActive(false);
				
			});
		}

		/// <summary>
		/// Unloads every gun sprite, locked or not, one per frame.
		/// </summary>
		private IEnumerator<float> UnloadGunImages()
		{
			for (int i = 0; i < primaryWeaponObject.content.childCount; i++)
			{
				Transform gunObject = primaryWeaponObject.content.GetChild(i);
				MainMenuManager.Instance.UnloadResourceImage(gunObject.GetComponent<Image>());
				yield return 0;
			}
			for (int i = 0; i < secondaryWeaponObject.content.childCount; i++)
			{
				Transform gunObject = secondaryWeaponObject.content.GetChild(i);
				MainMenuManager.Instance.UnloadResourceImage(gunObject.GetComponent<Image>());
				yield return 0;
			}
		}

        private void FillContainer()
        {
            // Uses GameManager's player list when a GameManager exists, otherwise every
            // PlayerManager in the scene.
            if (GameManager.Instance != null)
            {
                sortedPlayerList = new List<PlayerManager>(GameManager.Instance.playerList.Values);
            }
            else
            {
                PlayerManager[] playersObject = FindObjectsOfType<PlayerManager>();
                sortedPlayerList = Utility.GetListOfArray(playersObject);
            }

            sortedPlayerList.Sort(new PlayerManagerOrderingClassOnKillCount());
            for (int i = 0; i < sortedPlayerList.Count; i++)
            {
                // Each row is written into the prefab itself and then cloned, so each clone keeps
                // the values set just before it, and the prefab ends up holding the last player's
                // values. Child 0 of a row is shown only for the local player.
                scoreboardPlayerPrefab.transform.GetChild(0).gameObject.SetActive(sortedPlayerList[i].IsLocalPlayer());
                scoreboardPlayerPrefab.deathText.text = sortedPlayerList[i].playerMissionProgress.NoOfDeaths.ToString();
                scoreboardPlayerPrefab.killsText.text = sortedPlayerList[i].playerMissionProgress.NoOfKills.ToString();
				string[] arrSplitPlayerName = sortedPlayerList[i].playerId.PlayerName.Split(null);
                scoreboardPlayerPrefab.playerNameText.text = arrSplitPlayerName[0];
                Transform playerContainer = (Instantiate(scoreboardPlayerPrefab.gameObject, containerTransform.transform, false)).transform;
                playerContainer.localScale = Constants.vector3One;
            }
        }

		public void DeadEntry(string victim,string killer,string weaponUsed)
		{
			// An entry with no weapon leaves the previous killer, victim and weapon on screen; the
			// weapon sprite is released in OnDisable.
			if (!string.IsNullOrEmpty(weaponUsed))
			{

				string[] splitKillerName = killer.Split(null);
				string[] splitVictimName = victim.Split(null);

                killerName.text = splitKillerName[0];
                victimName.text = splitVictimName[0];

                MainMenuManager.Instance.LoadSprite(killedByWeapon, "MaskGun/" + weaponUsed);
			}
		}
		
		public void ValueChanged(string propertyname, object value)
		{
			// Only "cash" and "gold" update the display; other property names are ignored.
			switch (propertyname)
			{
				case "cash":
					ChangeCashText(value.ToString());
					break;
				case "gold":
					ChangeGoldText(value.ToString());
					break;
			}
		}
		
		public void UpdateMissionCreditsText(int missionCredits)
		{
			missionCreditValueText.text = missionCredits.ToString();
		}

		public void CategoryOpen(Button category)
		{
			// Buttons are matched to lists by name. The chosen list slides up to 70 and is shown,
			// the other slides to -160 and is hidden, and the open category's button is made
			// non-interactable. A name that matches neither list does nothing.
			if (primaryWeaponObject.name == category.name)
			{
                Analytics.LogRespawnScreenItemClick("PrimaryWeapons");
                SetFristEquipedImage(primaryWeaponObject, lastPrimaryGun);
				LeanTween.moveLocalY(primaryWeaponObject.gameObject, 70, 0.5f).setEase(LeanTweenType.easeOutQuad);
				LeanTween.moveLocalY(secondaryWeaponObject.gameObject, -160, 0.5f).setEase(LeanTweenType.easeOutQuad);
				WeaponCategoryImageChange(false, true);
				primaryWeaponObject.gameObject.SetActive(true);
				secondaryWeaponObject.gameObject.SetActive(false);
			}
			else if (secondaryWeaponObject.name == category.name)
			{
                Analytics.LogRespawnScreenItemClick("SecondaryWeapons");
                SetFristEquipedImage(secondaryWeaponObject, lastSecondaryGun);
				LeanTween.moveLocalY(secondaryWeaponObject.gameObject, 70, 0.5f).setEase(LeanTweenType.easeOutQuad);
				LeanTween.moveLocalY(primaryWeaponObject.gameObject, -160, 0.5f).setEase(LeanTweenType.easeOutQuad);
				WeaponCategoryImageChange(true, false);
				secondaryWeaponObject.gameObject.SetActive(true);
				primaryWeaponObject.gameObject.SetActive(false);
			}
		}

		public void WeaponCategoryImageChange(bool _primary, bool _secondary)
		{
			primaryWeapons.interactable = (_primary);
			secondaryWeapons.interactable = (_secondary);
		}

        public void SwitchWeaponAbilityChanged(bool canChange)
        {
            _canSwitchWeapon = canChange;

        }

		public void OnInGameGunPurchased()
		{
            if (inGameGunPurchased != null)
            {
                inGameGunPurchased();
            }
        }

		public void OnGunBuyClick(Button gunName)
		{

            if (_canSwitchWeapon)
            {
                catagory = WeaponUpgradeDataHolder.Instance.GetCategoryOfWeapon(gunName.name);
                GunBuyCommanMethod(gunName, catagory == WeaponCategory.Primary ? lastPrimaryGun : lastSecondaryGun);
            }

            Analytics.LogRespawnScreenItemClick("GunBuy" + gunName.name);

        }

		private void GunBuyCommanMethod(Button gunName, string lastGun)
		{
			// Clicking the gun already equipped in its category does nothing.
			if (gunName.name != lastGun)
			{
				int currency = InGameMissionWeaponDataHolder.Instance.GetWeaponMissionUpgradeValue(gunName.name);
				// Credits are checked here but taken only when the stored purchase runs from
				// OnEquipButtonClicked. With 500 credits and a price of 200, the popup opens and
				// confirming leaves 300.
				if (CurrencyManager.Instance.MissionCredits >= currency)
				{
					EnablePopup(gunName,currency);
					// Copied into a local so the delegate uses the category of this click even if
					// catagory changes before it runs.
					WeaponCategory gunCategory = catagory;
					methodAfterEquip = delegate ()
					{
						// Deducts the price, notifies listeners and the gun-status UI, moves the
						// equipped marker, records the gun as the last of its category and plays
						// the minus animation.
						CurrencyManager.Instance.MissionCredits -= currency;
						WeaponUpgradeData data = WeaponUpgradeDataHolder.Instance.GetWeaponUpgradeDataOf(gunName.name);
						OnInGameGunPurchased();
						MainMenuManager.Instance.inGamePlayui.gunStatus.InGameWeaponPurchased(gunName.name,data.weaponCategory);
						EquipedImageSet(gunName);

						if (gunCategory == WeaponCategory.Primary)
						{
							lastPrimaryGun = gunName.name;
						}
						else
						{
							lastSecondaryGun = gunName.name;
						}

                        MinusMissonCoinAnimation(currency.ToString());
					};
				}
				else
				{
					MainMenuManager.Instance.popupPanel1.SetAtlasPopupValue("Sorry, You Don't Have Enough Mission Cash.", "Popup/MissonCoin", true, true, false, false, "OK");
					MainMenuManager.Instance.popupPanel1.OpenPopup(false, true);
                    
				}
			}
		}
        
		public void OnEquipButtonClicked()
		{
			// Clearing after invoking means a second click cannot charge again; the popup hides
			// even when nothing is pending.
			if (methodAfterEquip != null)
			{
				methodAfterEquip.Invoke();
				methodAfterEquip = null;
			}
			buyPopup.SetActive(false);
		}

		public void OnCancelButtonClicked()
		{
			buyPopup.SetActive(false);
			methodAfterEquip = null;
		}

		public string FindGunNameForPopup(string gunname)
		{
			// Scans all gun-select buttons and reads the display name from the Text on child 1.
			// The last match wins; with no match, the previous result (null at first) is returned.
			for (int i = 0; i < MainMenuManager.Instance.gunSelectPanel.gunsButtons.Length; i++)
			{
				if (gunname == MainMenuManager.Instance.gunSelectPanel.gunsButtons[i].name)
				{
					getGunName = MainMenuManager.Instance.gunSelectPanel.gunsButtons[i].transform.GetChild(1).GetComponent<Text>().text;
				}
			}
			return getGunName;
		}

		#region ExplosiveValueIncreaser

		public void ExplosiveValueSet()
		{
			// Slot 0 is the medkit count and slot i+1 shows weaponUpgrader[i], so
			// explosiveValuesText needs one more entry than weaponUpgrader.
			explosiveValuesText[0].text = "x " + DataManager.Instance.Gamedata.MedKit;
			for (int i = 0; i < MainMenuManager.Instance.weaponUpgrader.Count; i++)
			{
				explosiveValuesText[i + 1].text = "x " + MainMenuManager.Instance.weaponUpgrader[i].ammo;
			}
		}

		public void FragGrenadeIncrease()
		{
            Analytics.LogRespawnScreenItemClick("GrenadeBuy");
            string grenadeName = "FragGrenade";
			// The price and pack size come from the grenade's upgrade data: with Cash 1000 and a
			// price of 250, Cash becomes 750.
			AmmoParameters ammoParameters = WeaponUpgradeDataHolder.Instance.GetWeaponUpgradeDataOf(grenadeName).ammoParameters;
			if (DataManager.Instance.Gamedata.Cash >= ammoParameters.ammoPrice)
			{
				DataManager.Instance.Gamedata.Cash = DataManager.Instance.Gamedata.Cash - ammoParameters.ammoPrice;
				_isDataChanged = true;
				MainMenuManager.Instance.OnWeaponAmmoPurchased(grenadeName, ammoParameters.ammoToPurchase);
				// Reads weaponUpgrader[0], so the frag grenade must come first in that list,
				// matching slot 1 in ExplosiveValueSet.
				explosiveValuesText[1].text = "x " + MainMenuManager.Instance.weaponUpgrader[0].ammo;
			}
			else
			{
				MainMenuManager.Instance.popupPanel1.SetAtlasPopupValue("Sorry, You Don't Have Enough Cash.", "Popup/MinCash", true, true, false, false, "OK");
				MainMenuManager.Instance.popupPanel1.OpenPopup(false, true);
			}
		}
		
		public void RemoterIncrease()
		{
            Analytics.LogRespawnScreenItemClick("RemoterC4Buy");
            string RemoteC4 = "RemoteC4";
			AmmoParameters ammoParameters = WeaponUpgradeDataHolder.Instance.GetWeaponUpgradeDataOf(RemoteC4).ammoParameters;
			if (DataManager.Instance.Gamedata.Cash >= ammoParameters.ammoPrice)
			{
				DataManager.Instance.Gamedata.Cash = DataManager.Instance.Gamedata.Cash - ammoParameters.ammoPrice;
				_isDataChanged = true;
				MainMenuManager.Instance.OnWeaponAmmoPurchased(RemoteC4, ammoParameters.ammoToPurchase);
				// Reads weaponUpgrader[1], so the remote C4 must come second, matching slot 2.
				explosiveValuesText[2].text = "x " + MainMenuManager.Instance.weaponUpgrader[1].ammo;
			}
			else
			{
				MainMenuManager.Instance.popupPanel1.SetAtlasPopupValue("Sorry, You Don't Have Enough Cash.", "Popup/MinCash", true, true, false, false, "OK");
				MainMenuManager.Instance.popupPanel1.OpenPopup(false, true);
			}
		}
		
		public void MediKitIncrease()
		{
            Analytics.LogRespawnScreenItemClick("MedkitBuy");
            
			// Medkits cost DataManager.medkitPrice and add exactly one per click.
			if (DataManager.Instance.Gamedata.Cash >= DataManager.Instance.medkitPrice)
			{
                DataManager.Instance.Gamedata.Cash -= DataManager.Instance.medkitPrice;
				DataManager.Instance.Gamedata.MedKit++;
				explosiveValuesText[0].text = "x " + DataManager.Instance.Gamedata.MedKit;
				_isDataChanged = true;
			}
			else
			{
				MainMenuManager.Instance.popupPanel1.SetAtlasPopupValue("Sorry, You Don't Have Enough Cash.", "Popup/MinCash", true, true, false, false, "OK");
				MainMenuManager.Instance.popupPanel1.OpenPopup(false, true);
			}
		}
		
		
		#endregion

	}
}
