/*
 * Keeps the player's saved game state and the tuning values the game reads, and moves that state
 * between the local encrypted save and a remote dataset. DataManager is a scene singleton that
 * lazily loads GameData through ES2 on first access of Gamedata, or builds fresh defaults when no
 * save exists. GameData raises two change channels: propertyValueChanged with local names, and
 * dataChanged with the short keys that RefreshUserDatabase reads back. Its key/value collections
 * are list-backed dictionaries that report their own changes under prefixed keys. When the AWS
 * layer reports a new login or synced data, the state is reset and then refilled from the dataset.
 */
using System;
using torrelio.ui.mazemilitia;
using UnityEngine;
using System.Collections.Generic;
using Amazon.CognitoIdentity.Model;
using Amazon.CognitoSync.SyncManager;
using com.ixnenor.mazemilitia;
using Ixnenor.MazeMilitia.Gameplaycode;

namespace torrelio.ui.mazemilitia
{
	/// <summary>
	/// Singleton component; Instance is set by the first one to wake, and other code reaches the
	/// state only through Instance.Gamedata.
	/// </summary>
	public class DataManager : MonoBehaviour
	{
		public static DataManager Instance;
		[SerializeField]
		GameData gamedata;
		public string accessToken = string.Empty;
		public string ePassword;
		string gameDataString = "gamedata";
		/// <summary>
		/// Two counters exposed for other components; nothing in this class changes them.
		/// </summary>
		public int sassonKill;
		public int sassonVictory;
		/// <summary>
		/// True while remote values are being written into Gamedata by UpdateKills or
		/// RefreshUserDatabase, and false again when they return normally.
		/// </summary>
		public bool syncingData;
		int rateUsValue;

	    [Header("Level DepartMent")]
	    [Space]
        public List<int> LevelUpValues = new List<int>(){80,225,487,787,1125, 1500, 1912, 2362, 2850, 3375, 3937, 4522, 5130, 5760, 6412, 7087, 7777, 8482, 9202, 9937, 10687, 11452, 12232, 13057, 13957, 15082, 16282, 17557, 18907, 20332, 21832, 23407, 25057, 26782, 28582, 30457, 32407, 34432, 36532, 38707, 40957, 43282, 45682, 48157, 50707, 53332, 56032, 58807, 61657, 64582, 67582};
	    [Space]
        [Header("Time-Price")]
        public float rentCrateTimeInMinute = 180;
        public int rentCratePrice = 200;
        public float playerHighlightTime = 1.5f;

	    [Space]
        [Header("Pro-Pack")]
        public int propackActivationMinutes = 10;
		public float proPackGasGunDamagePercentage = 20;

	    [Header("Explosive & Med-Kit")]
	    [Space]
	    public int medKitHealthValue = 75;
	    public int medkitPrice = 10;
	    public bool medKitUsageLimitApplied = true;
        public int medKitUsageLimit = 1;
	    public float remoterOutlinePerspecSize = 1;
	    public float remoterOutlineOrhoSize = 1;

        [Space]
        [Header("ScoreBoard")]
        public int roundXp = 5;
		public int victoryXp = 8;
		public int perKillXp = 2;
	    public int roundCash = 25;
	    public int victoryCash = 50;
	    public int victoryGold = 10;
	    public int roundGold = 5;

        [Header("DailyBonus")]
        [Space]
        public int maxDayDailyBonus = 20;
        public int minDayDailyBonus = 10;

	    [Space]
        [Header("Gun-Select")]
	    public List<string> specialGunName = new List<string>(){"Special357Magnum","SpecialTsKIBS00SVU","SpecialTwinBarrel"};
	    public List<string> rentGunName = new List<string>(){"Saiga","KrissVector","Remington","M4Carbine","CQ16"};
		public int maxLevelNoForBuyAllGun = 21;
        public float damageAbsolute = 750;
        public float fireRateAbsolute = 150;
        public int watchVideoToSkipMinute = 10;
        public float rentGunTimeInHours = 1;

        [Space]
        [Header("All Events")]
	    public float healthIncreaseFactor = 2;
	    public int bannerVictoryLimit = 5;
        public int survivorHelathValue = 10;
        public int longShotDistance = 60;

        [Header("UI")]
        [Space]
        public int totalMaps = 8;
	    /// <summary>
	    /// Map numbers listed here are kept out of the survival choices.
	    /// </summary>
	    public List<int> notAllowedMapInSurvival = new List<int>() {6,7,8};
		public int continousRoundsInQuickPlay = 2;
		public int timeToWaitAfterRoundLimitReached = 16;
	    public int timeToWaitScoreToBonusLimitReached = 5;
		public int timeToWaitBeforeRespawning = 16;
	    public int watchVideoCash = 20;
	    public int watchVideoGold = 5;
	    public float minPlayersToJoinInLan = 2;


		public int RateUsValue
		{
			// Reads PlayerPrefs on every access, so the cached rateUsValue field is never the
			// source of truth.
			get
			{
				rateUsValue = PlayerPrefs.GetInt("RateUs",0);
				return rateUsValue;
			}
			set
			{
			    rateUsValue = value;
                DebugHelper.Log("rateus Value: "+rateUsValue);
				// Once the count reaches 6 it queues the rate popup once and wraps to 0. For
				// example, setting 6 adds "RateUsPopup" if absent and stores 0, while setting 4
				// just stores 4.
				if (rateUsValue >= 6)
				{
				    // The Contains check keeps repeated triggers from queuing the popup twice.
				    if (!MainMenuManager.Instance.popupSequencers.popups.Contains("RateUsPopup"))
				    {
                        MainMenuManager.Instance.popupSequencers.popups.Add("RateUsPopup");
                    }
				    rateUsValue = 0;
				}
				PlayerPrefs.SetInt("RateUs",rateUsValue);
			}
		}


		ES2Settings _es2Settings;
		/// <summary>
		/// Built lazily and cached, so ePassword must already hold its final value before the first
		/// save or load; later changes to ePassword are not picked up.
		/// </summary>
		public ES2Settings es2Settings
		{
			get
			{
				if (_es2Settings == null)
				{
					_es2Settings = new ES2Settings();
					_es2Settings.encrypt = true;
					_es2Settings.encryptionPassword = ePassword;
				}
				return _es2Settings;
			}
		}


		public GameData Gamedata
		{
			get
			{
				// First access: try the saved file, and if it loads, initialize with initName
				// false so a stored player name is kept.
				if (gamedata == null)
				{
					LoadGameData();
					
					if (gamedata != null)
						gamedata.Initialize(false);
				}
					
				// No save, or it could not be read: start from defaults with a random name and a
				// region chosen from the clock.
				if (gamedata == null)
				{
					gamedata = new GameData();
					gamedata.Initialize();
					// gamedata is already assigned here, so the Gamedata access inside
					// SelectAutomaticCloudRegion returns this object instead of re-entering the
					// load.
					SelectAutomaticCloudRegion();
				}
				
				return gamedata;
			}
		}

		void Awake()
		{
			// Only the first instance claims the singleton and subscribes to the AWS events, so
			// AWSManager.Instance must exist by this point.
			if (Instance == null)
			{
				Instance = this;
				gamedata = null;
				RegisterMethods();
			}
		}

		void OnDestroy()
		{
			DeregisterMethods();
		}

		void RegisterMethods()
		{
			AWSManager.Instance.newUserLoggedIn += NewUserLoggedIn;
			AWSManager.Instance.newUserDataSynced += SetUserData;
		}

		void DeregisterMethods()
		{
			// The guard handles AWSManager having been destroyed first during teardown.
			if (AWSManager.Instance)
			{
				AWSManager.Instance.newUserLoggedIn -= NewUserLoggedIn;
				AWSManager.Instance.newUserDataSynced -= SetUserData;
			}
		}

		public void SelectAutomaticCloudRegion()
		{
			Gamedata.gameSettings.regionCode = GetAutomaticRegion();
		}

		/// <summary>
		/// Chooses a region from the whole hours of the local UTC offset: any negative offset and 0
		/// through 3 give eu, while 4 or more gives asia. For example, UTC+5:30 has Hours 5, so it
		/// gives asia, and UTC-5 gives eu.
		/// </summary>
		public CloudRegionCode GetAutomaticRegion()
		{
			CloudRegionCode retCode;
			int timeUtcOffset = System.TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).Hours;
			if (timeUtcOffset < 0)
			{
				retCode = CloudRegionCode.eu;
			}
			else
			{
				if(timeUtcOffset < 4 && timeUtcOffset >= 0)
					retCode = CloudRegionCode.eu;
				else
				{
					retCode = CloudRegionCode.asia;
				}
			}
			return retCode;
		}


		public void SaveGameData(bool compulsary = false)
        {
            SaveDataProcess(compulsary);
        }

		/// <summary>
		/// Saves only once ES2 is initialised, and outside a match (no gameplay GameManager) unless
		/// compulsary is true, so ordinary saves requested mid-match are dropped.
		/// </summary>
		void SaveDataProcess(bool compulsary)
		{
			if (ES2.initialised)
			{
				if (Ixnenor.MazeMilitia.Gameplaycode.GameManager.Instance == null || compulsary)
					ES2.Save(Gamedata, gameDataString, es2Settings);
			}
		}

		/// <summary>
		/// Any ES2 failure, including a missing key or a wrong password, is swallowed and yields
		/// default(T), so callers cannot tell a missing value from a stored default.
		/// </summary>
		public T LoadData<T>(string propertyName)
		{
			T retValue = default(T);
			try
			{
				retValue = ES2.Load<T>(propertyName, es2Settings);
			}catch{}
			return retValue;
		}

		public void SaveData<T>(T value, string propertyName)
		{
			ES2.Save(value, propertyName, es2Settings);
		}

		/// <summary>
		/// Leaves gamedata untouched when no save exists; the Gamedata getter then creates
		/// defaults.
		/// </summary>
		public void LoadGameData()
		{
			if (!ES2.initialised)
				ES2.Init();
			
			if (ES2.Exists(gameDataString))
			{
				try
				{
					// The first attempt reads with the encrypted settings; a failure leaves
					// gamedata null and falls through.
					gamedata = ES2.Load<GameData>(gameDataString, es2Settings);
				}
				catch {}
				if (gamedata == null)
				{
					// Fallback for a save written without encryption: if it reads, the old entry
					// is deleted and rewritten at once with the encrypted settings.
					try
					{
						gamedata = ES2.Load<GameData>(gameDataString);
						if(gamedata != null)
						{
							ES2.Delete(gameDataString);
							// Forced save, because a match may be running; Gamedata now returns
							// the object just loaded.
							SaveDataProcess(true);
						}
					}
					catch {}
				}
			}
		}

		public void SetCloudRegion(string selectedRegion)
		{
            var selectedRegionCode = CloudRegionCode.asia;
			// Any unrecognized string keeps the asia default.
			switch (selectedRegion)
			{
				case "ASIA":
					selectedRegionCode = CloudRegionCode.asia;
					break;
				case "EUROPE":
					selectedRegionCode = CloudRegionCode.eu;
					break;
                case "USA":
                    selectedRegionCode = CloudRegionCode.eu;
                    break;				 
			}
			Gamedata.gameSettings.regionCode = selectedRegionCode;
		}

		public bool IsGameDataSaved()
		{
			if (!ES2.initialised)
				ES2.Init();
			
			return ES2.Exists(gameDataString);
		}

		/// <summary>
		/// Handler for AWSManager's login event; the uid is not used, and each new login wipes the
		/// local state.
		/// </summary>
		public void NewUserLoggedIn(string uid)
		{
			ClearGameData();
		}

		public  void ClearGameData()
		{
			// Deletes the file first, so a save made later holds the reset data and not the old
			// data.
			ES2.Delete(gameDataString);
			ResetGameData();
		}

		/// <summary>
		/// Replaces Gamedata with a fresh object but keeps its achievement data and both listener
		/// channels, so subscribers still see later changes.
		/// </summary>
		void ResetGameData(bool initName = true)
		{
			// Touching Gamedata here may itself load from disk, so the old object is read before
			// the swap.
			var data = Gamedata.achievementData;
			var _gameData = new GameData();
			_gameData.Initialize(initName);
			
			_gameData.propertyValueChanged = Gamedata.propertyValueChanged;
			// Registering on the new object also wires dataChanged into its collections.
			_gameData.RegisterDataValueChangedEvent(Gamedata.dataChanged);
			gamedata = _gameData;
			
			Gamedata.achievementData = data;

			// The starting balances come from UpdateChecker and go through the setters, so both
			// change channels fire for cash and gold.
			Gamedata.Cash = UpdateChecker.Instance.InitCash;
			Gamedata.Gold = UpdateChecker.Instance.InitGold;
			SelectAutomaticCloudRegion();
		}

		public void FetchRemoteValues()
		{
			medKitUsageLimit = UpdateChecker.Instance.MaxMedKit;
		}

		public void SaveGameDataToServer()
		{
		}

		/// <summary>
		/// Rented guns are held in both lists; this removes them from the unlocked list and then
		/// empties the rental list.
		/// </summary>
		void ParseGameData()
		{
			for(int i = 0 ; i < Gamedata.RentgunsList.Count ; i++)
				Gamedata.Unlockgun.Remove(Gamedata.RentgunsList[i]);
			Gamedata.RentgunsList.Clear();
		}

		/// <summary>
		/// The save here is not compulsory, so during a match the new kill count stays only in
		/// memory.
		/// </summary>
		public void UpdateKills(int kills)
		{
			syncingData = true;
			DebugHelper.Log("Retrieved Kills: "+kills);
			Gamedata.Kills = kills;
			SaveGameData();
			syncingData = false;
		}

		public void SetUserData(Dataset playerInfo)
		{
			DebugHelper.Log("Remote Data retrieved");

			// These four profile flags are captured before the reset, because ResetGameData builds
			// a new playerProfile in which they start false.
			var propackPurchased = Gamedata.playerProfile.hasPropackPurchased;
			var proPackActivated = Gamedata.playerProfile.hasProPackActivated;
			var xp150Status = Gamedata.playerProfile.hasXp150BoostActivated;
			var xp200Status = Gamedata.playerProfile.hasXp200BoostActivated;
			// A copy of the current rental names goes to TimerConnection before the reset, and
			// again after the refresh for the names read from the dataset.
			TimerConnection.Instance.LockItems(new List<string>(Gamedata.RentgunsList.customList));
			// initName false only keeps a name that is already present; the new profile's name is
			// empty, so Initialize still gives it a random one.
			ResetGameData(false);
			MyFB.Instance.SaveCurrentDisplayName();
			MyFB.Instance.GetMyScoreFromFbLeaderboard();
			
			Gamedata.playerProfile.hasPropackPurchased = propackPurchased;
			Gamedata.playerProfile.hasProPackActivated = proPackActivated;
			Gamedata.playerProfile.hasXp150BoostActivated = xp150Status;
			Gamedata.playerProfile.hasXp200BoostActivated = xp200Status;
			RefreshUserDatabase(playerInfo);
			TimerConnection.Instance.LockItems(new List<string>(Gamedata.RentgunsList.customList));
		}

		/// <summary>
		/// Each key is applied only when present and non-empty, so absent keys leave the reset
		/// defaults. Values go through int.Parse or bool.Parse, so a malformed entry throws. The
		/// keys match those GameData sends on dataChanged.
		/// </summary>
		public void RefreshUserDatabase(Dataset playerInfo)
		{
			if (playerInfo != null)
			{
				syncingData = true;
				if (!String.IsNullOrEmpty(playerInfo.Get("cash")))
				{
					Gamedata.Cash = int.Parse(playerInfo.Get("cash"));
				}
				if (!String.IsNullOrEmpty(playerInfo.Get("gold")))
				{
					Gamedata.Gold = int.Parse(playerInfo.Get("gold"));
				}
				if (!String.IsNullOrEmpty(playerInfo.Get("win")))
				{
					Gamedata.Victories = int.Parse(playerInfo.Get("win"));
				}
				if (!String.IsNullOrEmpty(playerInfo.Get("dth")))
				{
					Gamedata.Deaths = int.Parse(playerInfo.Get("dth"));
				}
				if (!String.IsNullOrEmpty(playerInfo.Get("gp")))
				{
					Gamedata.GamesPlayed = int.Parse(playerInfo.Get("gp"));
				}
				if (!String.IsNullOrEmpty(playerInfo.Get("days")))
				{
					Gamedata.DayCount = int.Parse(playerInfo.Get("days"));
				}
				if (!String.IsNullOrEmpty(playerInfo.Get("med")))
				{
					Gamedata.MedKit = int.Parse(playerInfo.Get("med"));
				}
				if (!String.IsNullOrEmpty(playerInfo.Get("mDay")))
				{
					Gamedata.DbMaxDayCount = int.Parse(playerInfo.Get("mDay"));
				}
				if (!String.IsNullOrEmpty(playerInfo.Get("fUp")))
				{
					Gamedata.FreeGunUpgrade = int.Parse(playerInfo.Get("fUp"));
				}
				if (!String.IsNullOrEmpty(playerInfo.Get("xp")))
				{
					Gamedata.Experience = int.Parse(playerInfo.Get("xp"));
				}
				if (!String.IsNullOrEmpty(playerInfo.Get("sb")))
				{
				    Gamedata.IsUserGetSignUpBonus = bool.Parse(playerInfo.Get("sb"));
				}
				if (!String.IsNullOrEmpty(playerInfo.Get("lvl")))
				{
	                Gamedata.Level = int.Parse(playerInfo.Get("lvl"));
				}
				if (!String.IsNullOrEmpty(playerInfo.Get("lgdt")))
				{
                    // The value is the Int64 text that the LastGiftDateTime setter writes with
                    // ToBinary, turned back into a DateTime here.
                    Gamedata.LastGiftDateTime = DateTime.FromBinary(Convert.ToInt64(playerInfo.Get("lgdt")));
                }


				// The list holds comma-separated byte weapon ids mapped to names. For example,
				// "3,7" adds the names of weapons 3 and 7 after the defaults from Initialize.
				if (!String.IsNullOrEmpty(playerInfo.Get("uGn")))
				{
					DebugHelper.Log("Unlocked GunList COunt : " + Gamedata.Unlockgun.Count);
					string s = playerInfo.Get("uGn");
					string[] strValues = s.Split(',');
					for (int i = 0 ; i < strValues.Length ; i++)
					{
						Gamedata.Unlockgun.Add(WeaponUpgradeDataHolder.Instance.GetWeaponUpgradeDataOf(byte.Parse(strValues[i])).name,true);
					}
					DebugHelper.Log("Unlocked GunList COunt : " + Gamedata.Unlockgun.Count);
				}
				if (!String.IsNullOrEmpty(playerInfo.Get("uPl")))
				{
					string s = playerInfo.Get("uPl");
					string[] strValues = s.Split(',');
					for (int i = 0; i < strValues.Length; i++)
					{
						Gamedata.Unlockplayer.Add(PlayerUpgradeDataHolder.Instance.GetPlayerUpgradeDataOf(byte.Parse(strValues[i])).name, true);
					}
				}
				if (!String.IsNullOrEmpty(playerInfo.Get("rGn")))
				{
					string s = playerInfo.Get("rGn");
					string[] strValues = s.Split(',');
					for (int i = 0 ; i < strValues.Length ; i++)
					{
						Gamedata.RentgunsList.Add(WeaponUpgradeDataHolder.Instance.GetWeaponUpgradeDataOf(byte.Parse(strValues[i])).name,true);
					}
				}
				// Per-weapon values are stored under prefix plus weapon id, such as "ul5", "ac5"
				// and "kc5" for weapon id 5, the same keys the collections report on change.
				for (int i = 0; i < WeaponUpgradeDataHolder.Instance.weaponUpgradeDataList.Count; i++)
				{
					var weapon = WeaponUpgradeDataHolder.Instance.weaponUpgradeDataList[i];
					
					var data = playerInfo.Get("ul" + weapon.weaponId);
					if (!String.IsNullOrEmpty(data))
					{
						Gamedata.upgradeLevel.AddOrUpdate(weapon.name, int.Parse(data));
					}
					data = playerInfo.Get("ac" + weapon.weaponId);
					if (!String.IsNullOrEmpty(data))
					{
						Gamedata.ammoCount.AddOrUpdate(weapon.name, int.Parse(data));
					}
					data = playerInfo.Get("kc" + weapon.weaponId);
					if (!String.IsNullOrEmpty(data))
					{
						Gamedata.killCount.AddOrUpdate(weapon.name, int.Parse(data));
					}
				}
				syncingData = false;
			}
			// Runs even when playerInfo is null, and only outside a match because the save is not
			// compulsory.
			SaveGameData();
		}
	}
}

		[Serializable]
	public class DictionaryAlternativeInt : IEquatable<DictionaryAlternativeInt>
	{
		public string key;
		public int value;

		/// <summary>
		/// Equality compares keys only, and List.Contains and IndexOf use it, so a lookup entry
		/// with any value matches the stored pair with that key.
		/// </summary>
		public bool Equals(DictionaryAlternativeInt other)
		{
			return other.key == key;
		}
	}

	[Serializable]
	public class DictionaryAlternativeString : IEquatable<DictionaryAlternativeString>
	{
		public string key;
		public string value;
		
		public bool Equals(DictionaryAlternativeString other)
		{
			return other.key == key;
		}
	}

	[Serializable]
	public class IntValuedDictionary : CustomDictionaryInt
	{

	}

	[Serializable]
	public class CustomDictionaryInt
	{
		/// <summary>
		/// Serializable key/value pairs with unique keys, kept so by Add and AddOrUpdate. Every
		/// lookup is a linear scan.
		/// </summary>
		public List<DictionaryAlternativeInt> customList;
		public Action<string, object> dictionaryValueChanged;
		public string propertyNamePrefix;
		public bool useFilterForListener;

		public CustomDictionaryInt()
		{
			customList = new List<DictionaryAlternativeInt>();
		}

		public CustomDictionaryInt(List<DictionaryAlternativeInt> list)
		{
			customList = list;
		}

		public void MakeAllEntriesDirty()
		{
			for (int i = 0; i < customList.Count; i++)
			{
				OnDictionaryValueChanged(customList[i]);
			}
		}

		/// <summary>
		/// Reports a change as prefix plus the weapon id of the key, so keys must be weapon names
		/// known to WeaponUpgradeDataHolder. For example, prefix "ac" and weapon id 30 give "ac30".
		/// </summary>
		public void OnDictionaryValueChanged(DictionaryAlternativeInt weapon)
		{
			if (dictionaryValueChanged != null)
			{
				var filerableIds = new List<byte> {30,31};
				// With the filter on, only weapon ids 30 and 31 are reported, and every other
				// change is silent.
				if(useFilterForListener && !filerableIds.Contains(WeaponUpgradeDataHolder.Instance.GetWeaponUpgradeDataOf(weapon.key).weaponId))
					return;
				
				dictionaryValueChanged.Invoke(propertyNamePrefix + WeaponUpgradeDataHolder.Instance.GetWeaponUpgradeDataOf(weapon.key).weaponId, weapon.value);
			}
		}

		/// <summary>
		/// Sets the key prefix and whether the id filter applies; GameData.Initialize calls it with
		/// "ul", "ac" or "kc".
		/// </summary>
		public void Initialize(string propertyPrefix, bool useFilter)
		{
			propertyNamePrefix = propertyPrefix;
			useFilterForListener = useFilter;
		}

		public void RegisterValueChangedListener(Action<string, object> dictionaryChangedEvent)
		{
			dictionaryValueChanged += dictionaryChangedEvent;
		}

		public void DeRegisterValueChangedListener(Action<string, object> dictionaryChangedEvent)
		{
			dictionaryValueChanged = null;
			dictionaryValueChanged += dictionaryChangedEvent;
		}

		public int this[string key]
		{
			get
			{
				// A missing key reads as 0.
				int retValue = 0;
				int index = Index(key);
				if (index != -1)
				{
					retValue = customList[index].value;
				}
				return retValue;
			}
			set
			{
				int index = Index(key);
				if (index != -1)
				{
					customList[index].value = value;
				}
				OnDictionaryValueChanged(customList[index]);
			}
		}

		/// <summary>
		/// A new key is appended, so its index is Count - 1; either way the resulting entry is
		/// reported to listeners.
		/// </summary>
		public void AddOrUpdate(string keyValue, int passedValue)
		{
			int index;
			if (!Contains(keyValue))
			{
				AddPrivate(keyValue, passedValue);
				index = customList.Count - 1;
			}
			else
			{
				index = Index(keyValue);
				if(index != -1)
					customList[index].value = passedValue;
			}
			OnDictionaryValueChanged(customList[index]);
		}

		public void Add(string keyValue, int passedValue)
		{
			// A key that is already present is left unchanged and nothing is reported.
			if (!Contains(keyValue))
			{
				AddPrivate(keyValue, passedValue);
				OnDictionaryValueChanged(customList[customList.Count-1]);
			}
		}

		/// <summary>
		/// Removal does not notify listeners.
		/// </summary>
		public void Remove(string key)
		{
			int index = Index(key);
			if (index != -1)
			{
				customList.RemoveAt(index);
			}
		}

		public bool Contains(string keyValue)
		{
			return customList.Contains(new DictionaryAlternativeInt{key = keyValue});
		}

		private void  AddPrivate(string keyValue, int passedValue)
		{
			customList.Add(new DictionaryAlternativeInt{key=keyValue,value = passedValue});
		}

		/// <summary>
		/// Strict comparison from 0 keeps the first of tied maxima and skips values of zero or
		/// below. For example, {a:3, b:5, c:5} gives "b", and {a:0} gives an empty string.
		/// </summary>
		public string FindKeyOfMaxValue()
		{
			if (customList.Count > 0)
			{
				int index = -1;
				int maxValue = 0;
				for (int i = 0; i < customList.Count; i++)
				{
					if (customList[i].value > maxValue)
					{
						maxValue = customList[i].value;
						index = i;
					}
				}
				if (index == -1)
					return string.Empty;
				return customList[index].key;
			}
			return string.Empty;
		}

		private int Index(string keyValue)
		{
			return customList.IndexOf(new DictionaryAlternativeInt{key=keyValue});
		}
	}

	[Serializable]
	public class StringValuedDictionary : CustomDictionaryString
	{
		public StringValuedDictionary(List<DictionaryAlternativeString> list) : base(list)
		{
		}

		public StringValuedDictionary()
		{
		}
	}

	/// <summary>
	/// String-valued twin of the int dictionary, with the same key-only equality and linear scans
	/// but no change notifications.
	/// </summary>
	[Serializable]
	public class CustomDictionaryString
	{
		public List<DictionaryAlternativeString> customList;

		public CustomDictionaryString()
		{
			customList = new List<DictionaryAlternativeString>();
		}

		public CustomDictionaryString(List<DictionaryAlternativeString> list)
		{
			customList = list;
		}

		public string this[string key]
		{
			get
			{
				// A missing key reads as null.
				string retValue = null;
				int index = Index(key);
				if (index != -1)
				{
					retValue = customList[index].value;
				}
				return retValue;
			}
			set
			{
				int index = Index(key);
				if (index != -1)
				{
					// Setting a missing key adds nothing; use Add or AddOrUpdate to create one.
					customList[index].value = value;
				}
			}
		}

		public void AddOrUpdate(string keyValue, string passedValue)
		{
			if (!Contains(keyValue))
			{
				AddPrivate(keyValue, passedValue);
			}
			else
			{
				int index = Index(keyValue);
				if(index != -1)
					customList[index].value = passedValue;
			}
		}

		public void Add(string keyValue, string passedValue)
		{
			if (!Contains(keyValue))
			{
				AddPrivate(keyValue, passedValue);
			}
		}

		public void Remove(string key)
		{
			int index = Index(key);
			if (index != -1)
			{
				customList.RemoveAt(index);
			}
		}

		public bool Contains(string keyValue)
		{
			return customList.Contains(new DictionaryAlternativeString{key = keyValue});
		}

		public void  AddPrivate(string keyValue, string passedValue)
		{
			customList.Add(new DictionaryAlternativeString{key=keyValue,value = passedValue});
		}

		private int Index(string keyValue)
		{
			return customList.IndexOf(new DictionaryAlternativeString{key=keyValue});
		}
	}

namespace torrelio.ui.mazemilitia
{
	/// <summary>
	/// The saved player state. The setters raise propertyValueChanged under local names and
	/// dataChanged under short sync keys, and some raise only one of the two.
	/// </summary>
	[Serializable]
	public class GameData
	{
		/// <summary>
		/// Collection types are initialized with their sync prefixes in Initialize, which the
		/// DataManager load paths call.
		/// </summary>
		public ObservableStringList Unlockgun = new ObservableStringList();
		public ObservableStringListForPlayer Unlockplayer = new ObservableStringListForPlayer();
	    public ObservableStringList RentgunsList = new ObservableStringList();
	    public List<string> unlockedAchievementsName = new List<string>();
	    public IntValuedDictionary upgradeLevel = new IntValuedDictionary();
	    public IntValuedDictionary ammoCount = new IntValuedDictionary();
	    public IntValuedDictionary killCount = new IntValuedDictionary();
	    public string equipedPrimaryGunName = "P26";
	    public string equipedSecondaryGunName = "Glock19";
	    public string equipedPlayerName = "StandardOutfit";
	    public string preEquipedPrimaryGunName = "P26";
	    public string preEquipedSecondaryGunName = "Glock19";
	    /// <summary>
	    /// Starts with two named entries whose values are empty strings.
	    /// </summary>
	    public StringValuedDictionary achievementData = new StringValuedDictionary(new List<DictionaryAlternativeString>{new DictionaryAlternativeString{key = "Achievements", value = string.Empty},
	        new DictionaryAlternativeString{key = "Properties", value = string.Empty}});
		public PlayerProfileData playerProfile = new PlayerProfileData();
		public GameSettings gameSettings = new GameSettings();

		[SerializeField] int _kills;
		[SerializeField] int deaths;
		[SerializeField] int _victories;
		[SerializeField] int _gold;
		[SerializeField] int _cash;
	    /// <summary>
	    /// Non-zero defaults apply only to a freshly constructed object, since a loaded save
	    /// supplies its own values.
	    /// </summary>
	    [SerializeField] int _medKit = 5;
		[SerializeField] int _gamesPlayed;
		[SerializeField] int _dayCount;
	    [SerializeField] int _dbMaxDayCount = 20;
	    [SerializeField] int _freeGunUpgrade;
	    [SerializeField] int _experience;
	    [SerializeField] int _level = 1;
	    bool _isUserGetSignUpBonus;
	    [SerializeField] DateTime _lastGiftDateTime;
	    public DateTime LastClaimCrateDateTime;
	    public DateTime LastXpandCashBonusTime;
	    public DateTime LastPropackTime;

	    public int Cash
		{
			get { return _cash; }
			set
			{
				_cash = value;
				// Negative balances clamp to zero before the events fire. For example, setting -50
				// stores and reports 0.
				if (_cash < 0)
					_cash = 0;
				OnPropertyValueChanged("cash", _cash);
				OnDataChanged("cash", _cash);
			}
		}

		public int Gold
		{
			get { return _gold; }
			set
			{
				// Unlike Cash, Gold is not clamped.
				_gold = value;
				OnPropertyValueChanged("gold", _gold);
				OnDataChanged("gold", _gold);
			}
		}

		public int Kills
		{
			get { return _kills; }
			set
			{
				// Kills fires only propertyValueChanged, so it is not sent under a sync key.
				_kills = value;
				OnPropertyValueChanged("kill", _kills);
			}
		}

		public int Victories
		{
			get { return _victories; }
			set
			{
				_victories = value;
				OnPropertyValueChanged("victory", _victories);
				OnDataChanged("win",_victories);
			}
		}

		public int Deaths
		{
			get { return deaths; }
			set
			{
				deaths = value;
				OnPropertyValueChanged("deaths", deaths);
				OnDataChanged("dth",deaths);
			}
		}
		

		public int GamesPlayed
		{
			get { return _gamesPlayed; }
			set
			{
				_gamesPlayed = value;
				OnPropertyValueChanged("gameplay", _gamesPlayed);
				OnDataChanged("gp", _gamesPlayed);
			}
		}

	    public int DayCount
	    {
	        get { return _dayCount; }
	        set
	        {
	            _dayCount = value;
	            OnDataChanged("days", _dayCount);
	        }
	    }

	    public int MedKit
	    {
	        get { return _medKit; }
	        set
	        {
	            _medKit = value;
	            OnDataChanged("med", _medKit);
	        }
	    }

	    public int DbMaxDayCount
	    {
	        get { return _dbMaxDayCount; }
	        set
	        {
	            _dbMaxDayCount = value;
	            OnDataChanged("mDay", _dbMaxDayCount);
	        }
	    }

	    public int FreeGunUpgrade
	    {
	        get { return _freeGunUpgrade; }
	        set
	        {
	            _freeGunUpgrade = value;
	            OnDataChanged("fUp", _freeGunUpgrade);
	        }
	    }

	    public int Experience
	    {
	        get { return _experience; }
	        set
	        {
	            _experience = value;
	            OnDataChanged("xp", _experience);
	        }
	    }

	    public bool IsUserGetSignUpBonus
	    {
	        get { return _isUserGetSignUpBonus; }
	        set
	        {
	            _isUserGetSignUpBonus = value;
	            OnDataChanged("sb", _isUserGetSignUpBonus);
	        }
	    }

	    public int Level
	    {
	        get { return _level; }
	        set
	        {
	            _level = value;
	            OnDataChanged("lvl", _level);
	        }
	    }

	    public DateTime LastGiftDateTime
	    {
	        get { return _lastGiftDateTime; }
	        set
	        {
	            _lastGiftDateTime = value;
	            // Sent as the Int64 ToBinary text, which RefreshUserDatabase parses back.
	            OnDataChanged("lgdt", _lastGiftDateTime.ToBinary().ToString());
	        }
	    }

        public Action<string, object> propertyValueChanged;
        public Action<string, object> dataChanged;

		void OnPropertyValueChanged(string propertyName, object value)
		{
			if (propertyValueChanged != null)
			{
				propertyValueChanged.Invoke(propertyName, value);
			}
		}

        void OnDataChanged(string propertyName, object value)
        {
            if (dataChanged != null)
            {
                dataChanged.Invoke(propertyName, value);
            }
        }

	    /// <summary>
	    /// Each collection gets the combined dataChanged delegate as it stands after adding action,
	    /// so their changes reach the same listeners under prefixed keys.
	    /// </summary>
	    public void RegisterDataValueChangedEvent(Action<string, object> action)
	    {
	        dataChanged += action;
            Unlockgun.RegisterValueChangedListener(dataChanged);
            RentgunsList.RegisterValueChangedListener(dataChanged);
	        Unlockplayer.RegisterValueChangedListener(dataChanged);
            upgradeLevel.RegisterValueChangedListener(dataChanged);
            ammoCount.RegisterValueChangedListener(dataChanged);
            killCount.RegisterValueChangedListener(dataChanged);
	    }

        public void DeRegisterDataValueChangedEvent(Action<string, object> action)
        {
            dataChanged -= action;
            Unlockgun.DeRegisterValueChangedListener(dataChanged);
            RentgunsList.DeRegisterValueChangedListener(dataChanged);
            Unlockplayer.DeRegisterValueChangedListener(dataChanged);
            upgradeLevel.DeRegisterValueChangedListener(dataChanged);
            ammoCount.DeRegisterValueChangedListener(dataChanged);
            killCount.DeRegisterValueChangedListener(dataChanged);
        }

		/// <summary>
		/// Sets the default unlocks and the sync prefixes, and turns on the id filter for ammoCount
		/// only. The random name uses Next(1000, 9999), so it runs from Player1000 to Player9998. A
		/// stored us region is turned into eu.
		/// </summary>
		public void Initialize(bool initName = true)
		{
			Unlockgun.Initialize(new List<string> {"P26","IWIX95","Glock19","FlamerThrower"},
				"uGn");
            RentgunsList.Initialize("rGn");
			Unlockplayer.Initialize(new List<string>{"MilitiaPrivate","StandardOutfit"},
				"uPl");
			upgradeLevel.Initialize("ul", false);
			ammoCount.Initialize("ac",true);
			killCount.Initialize("kc",false);
			if (initName || string.IsNullOrEmpty(playerProfile.playerName))
			{
				playerProfile.playerName = "Player" + new System.Random().Next(1000, 9999);
			}
			if (gameSettings.regionCode == CloudRegionCode.us)
			{
				gameSettings.regionCode = CloudRegionCode.eu;
			}
		}

		/// <summary>
		/// An existing entry is raised through the indexer, which reports through dataChanged; a
		/// new weapon goes through Add. Either way it ends with a propertyValueChanged under
		/// weaponName plus "Kill", such as "P26Kill".
		/// </summary>
		public void AddKillCount(string weaponName,int value)
		{
			if (killCount.Contains(weaponName))
			{
				killCount[weaponName] += value;
			}
			else
			{
				killCount.Add(weaponName,value);
			}
			OnPropertyValueChanged(weaponName + "Kill", killCount[weaponName]);
		}

		/// <summary>
		/// Returns 0 for a weapon with no recorded kills.
		/// </summary>
		public int GetKillCount(string weaponName)
		{
			return killCount[weaponName];
		}
	}

	[Serializable]
	public class PlayerProfileData
	{
		/// <summary>
		/// Left empty here; GameData.Initialize fills it with a random name when it is empty or
		/// initName is true.
		/// </summary>
		public string playerName = string.Empty;
		public bool hasProPackActivated;
	    public bool hasPropackPurchased;
	    public bool hasXp150BoostActivated;
	    public bool hasXp200BoostActivated;
	    public bool haveFreeCrate = true;
	}
	
	[Serializable]
	public class GameSettings
    {
        public float mouseSensitivity = 4f;
		public float musicVolume = 8f;
		public bool selfDamage = false;
        public bool leftHandControls = false;
		public bool sfxOn = true;
		public bool autoFire = true;
		public CloudRegionCode regionCode;
	}
}
