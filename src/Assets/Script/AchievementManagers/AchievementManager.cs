/*
 * Keeps the game's achievement and property lists, changes property values and unlocks
 * achievements whose conditions all hold. Start runs LoadData, which fills Achievements and
 * Properties from JSON saved in DataManager's achievementData, falling back to Resources text
 * assets; Start then indexes both lists by name. The Add and Assign methods change values, run
 * IsAchievementCompleted on achievements tied to the changed property, and save. A completion
 * either raises achievementCompleted or, while DataManager is syncing, saves instead. SaveData
 * stores JSON in achievementData and starts a thread that hands the disk write to UnityToolbag's
 * Dispatcher.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Threading;
using UnityToolbag;
using Newtonsoft.Json;
using torrelio.ui.mazemilitia;
using System;

namespace Assets.Script.AchievementManagers
{
	public class AchievementManager : MonoBehaviour
	{
		public static AchievementManager Instance;
		private static AchievementManager _achievementManagerInstance;

		private void OnAchievementCompleted(string achievementName, List<Reward> rewards)
		{
			// invoke the event when achievements are completed
			if (achievementCompleted != null)
			{
				achievementCompleted(achievementName, rewards);
			}
		}

		/// <summary>
		/// Listeners get the name and reward list of each achievement that unlocks while
		/// DataManager is not syncing.
		/// </summary>
		public Action<string, List<Reward>> achievementCompleted;

		public ListWithKeyTypeString<Achievement> AchievementList = new ListWithKeyTypeString<Achievement> { };
		public ListWithKeyTypeString<Property> PropertyList = new ListWithKeyTypeString<Property> { };
		/// <summary>
		/// String-keyed wrapper over a Dictionary. On an unknown key the getter logs and returns
		/// default(T), which is null for these classes, instead of throwing; the setter adds the
		/// key or overwrites its value.
		/// </summary>
		public class ListWithKeyTypeString<T>
		{
			public Dictionary<string, T> DictionaryList = new Dictionary<string, T>();
			public T this[string index]
			{

				get
				{
					if (DictionaryList.ContainsKey(index))
					{
						return DictionaryList[index];
					}
					else
					{
						DebugHelper.Log("Enter the item first");
						return default(T);
					}
				}

				set
				{
					if (DictionaryList.ContainsKey(index))
					{
						DictionaryList[index] = value;
					}
					else
					{
						DictionaryList.Add(index, value);
					}
				}

			}

		}

		/// <summary>
		/// LoadData replaces this list wholesale. Every lookup by name goes through a throwaway
		/// Property whose Equals compares only PName.
		/// </summary>
		public List<Property> Properties = new List<Property>();

		public List<Achievement> Achievements = new List<Achievement>();
		/// <summary>
		/// Scratch count shared by all calls of IsAchievementCompleted and reset at the start of
		/// each call.
		/// </summary>
		private int _activeProperties = 0;

		private void StoreInES2()
		{

		}

		/// <summary>
		/// Runs on the thread that SaveData starts; the save itself is passed to the Dispatcher
		/// rather than run on that thread.
		/// </summary>
		void WriteInFile()
		{
			Dispatcher.Invoke(delegate ()
			{
				DataManager.Instance.SaveGameData(false);
			});
		}

		string GetFromFile(string fileName)
		{
			string data = string.Empty;
			// Saved JSON takes precedence. When the entry is null or empty, the Resources text
			// asset of the same name supplies the default data.
			if (string.IsNullOrEmpty(DataManager.Instance.Gamedata.achievementData[fileName]))
			{
				data = ((TextAsset)Resources.Load(fileName)).text;
			}
			else
			{
				data = DataManager.Instance.Gamedata.achievementData[fileName];
			}
			return data;
		}

		public List<Achievement> CheckForCompletedAchievementsForCategory(string category)
		{
			var list = new List<Achievement>();
			for (var i = 0; i < Achievements.Count; i++)
			{
				if (Achievements[i].Category == category)
				{
					if (IsAchievementCompleted(Achievements[i]))
					{
						list.Add(Achievements[i]);
					}
				}
			}
			return list;
		}

		public int GetCompletedAchievementCount()
		{
			return CheckForCompletedAchievements().Count;
		}

		public List<Achievement> CheckForCompletedAchievements()
		{
			var list = new List<Achievement>();
			for (var i = 0; i < Achievements.Count; i++)
			{
				if (IsAchievementCompleted(Achievements[i]))
				{
					list.Add(Achievements[i]);
				}
			}
			return list;
		}

		/// <summary>
		/// For an unknown name, AchievementList returns null, which the overload below then
		/// dereferences.
		/// </summary>
		public bool IsAchievementCompleted(string achievementName)
		{
			return IsAchievementCompleted(AchievementList[achievementName]);
		}

		/// <summary>
		/// Besides answering, this marks conditions and the achievement unlocked, fires the event
		/// or saves, and increments Counter. An already unlocked achievement returns true at once
		/// without being rechecked.
		/// </summary>
		public bool IsAchievementCompleted(Achievement achievement)
		{
			_activeProperties = 0;
			// if achievement is complete then do nothing
			if (achievement.AUnlocked == true)
			{
				return true;
			}

			var tmp = new Property();
			for (var i = 0; i < achievement.APropertyNames.Count; i++)
			{
				tmp.PName = achievement.APropertyNames[i].PName;


				// Every condition's PName must exist in Properties; otherwise IndexOf returns -1
				// and the indexer throws. PActivationStatus is only ever set to true here.
				if (achievement.IsActive(Properties[Properties.IndexOf(tmp)], achievement.APropertyNames[i].PActivationValue, achievement.APropertyNames[i].PActivationRule))
				{
					achievement.APropertyNames[i].PActivationStatus = true;
					_activeProperties++;
				}

			}
			// All conditions must hold: for example, 2 active out of 3 returns false and leaves
			// AUnlocked unchanged. With zero conditions the counts match and the achievement
			// unlocks at once.
			if (_activeProperties != achievement.APropertyNames.Count)
			{
				return false;
			}

			// if all peroperties are fulfilled then Clear the achievement
			achievement.AUnlocked = true;
			// Outside syncing, listeners are told and nothing is saved here. During syncing the
			// event is withheld and the data is saved instead.
			if (DataManager.Instance.syncingData == false)
			{
				OnAchievementCompleted(achievement.AName, achievement.Rewards);
			}
			else
			{
				SaveData();
			}
			achievement.Counter++;
			return true;


		}

		/// <summary>
		/// Returns the stored instance that matches the name, or null if there is none.
		/// </summary>
		public Achievement GetAchievementOfName(string achievementName)
		{
			var tmp = new Achievement();
			tmp.AName = achievementName;
			if (Achievements.Contains(tmp))
				return Achievements[Achievements.IndexOf(tmp)];

			return null;
		}

		/// <summary>
		/// Returns null for an unknown achievement. Otherwise it returns the matching Property
		/// objects, skipping condition names that are absent from Properties.
		/// </summary>
		public List<Property> GetAchievementProperties(string achievementName)
		{
			var propList = new List<Property>();
			var achiev = GetAchievementOfName(achievementName);
			if (achiev != null)
			{
				var tmp = new Property();
				for (var i = 0; i < achiev.APropertyNames.Count; i++)
				{
					tmp.PName = achiev.APropertyNames[i].PName;
					if (Properties.Contains(tmp))
						propList.Add(Properties[Properties.IndexOf(tmp)]);
				}
				return propList;
			}
			else
			{
				return null;
			}
		}

		public List<Achievement> GetAchievemetsHavingProperty(string propertyName)
		{
			var achievList = new List<Achievement>();
			var tmp = new AchievementAttachedPropertyInfo();
			tmp.PName = propertyName;
			for (var i = 0; i < Achievements.Count; i++)
			{
				if (Achievements[i].APropertyNames.Contains(tmp))
					achievList.Add(Achievements[i]);
			}

			return achievList;
		}

		/// <summary>
		/// True when any achievement using the property is complete, including ones unlocked
		/// earlier, because IsAchievementCompleted returns true for those.
		/// </summary>
		public bool CheckForAchievementsHavingPropertyName(string propertyName)
		{
			var tmp = new AchievementAttachedPropertyInfo();
			tmp.PName = propertyName;
			var flag = false;
			for (var i = 0; i < Achievements.Count; i++)
			{
				if (Achievements[i].APropertyNames.Contains(tmp) && IsAchievementCompleted(Achievements[i]))
					flag = true;
			}
			return flag;
		}

		private bool CheckForNewlyCompletedAchievementsHavingPropertyName(string propertyName)
		{
			var tmp = new AchievementAttachedPropertyInfo();
			tmp.PName = propertyName;
			var flag = false;
			for (var i = 0; i < Achievements.Count; i++)
			{
				// The AUnlocked test runs before IsAchievementCompleted, so already unlocked
				// achievements are neither rechecked nor counted. A true result therefore means a
				// new unlock happened.
				if (Achievements[i].APropertyNames.Contains(tmp) && !Achievements[i].AUnlocked && IsAchievementCompleted(Achievements[i]))
					flag = true;
			}
			return flag;
		}

		public void AddValue(string propertyName, int value)
		{
			var isAchievementAchieved = false;
			var temp = new Property();
			temp.PName = propertyName;
			if (Properties.Contains(temp))
			{
				Properties[Properties.IndexOf(temp)].PValue += value;
				isAchievementAchieved = CheckForNewlyCompletedAchievementsHavingPropertyName(propertyName);
			}
			// After a new unlock, saving is left to IsAchievementCompleted, which saves only while
			// syncing.
			if (!isAchievementAchieved)
			{
				SaveData();
			}

		}

		public void AddValueInBatch(string[] propertyNames, int value)
		{
			var isAchievementAchieved = false;
			var tmp = new Property();
			for (var i = 0; i < propertyNames.Length; i++)
			{
				tmp.PName = propertyNames[i];
				if (Properties.Contains(tmp))
				{
					Properties[Properties.IndexOf(tmp)].PValue += value;
					isAchievementAchieved = CheckForNewlyCompletedAchievementsHavingPropertyName(propertyNames[i]);
				}
			}
			if (!isAchievementAchieved)
			{
				SaveData();
			}

		}

		public void AddValueInBatchWithTag(string propertyTag, int value)
		{
			// A null tag returns early. Properties whose Tag is null never equal a non-null tag,
			// so they are skipped.
			if (propertyTag == null)
			{
				return;
			}

			var isAchievementAchieved = false;
			for (var i = 0; i < Properties.Count; i++)
			{
				if (Properties[i].Tag == propertyTag)
				{
					Properties[i].PValue += value;
					isAchievementAchieved = CheckForNewlyCompletedAchievementsHavingPropertyName(Properties[i].PName);
				}
			}
			if (!isAchievementAchieved)
			{
				SaveData();
			}

		}

		public void AssignValue(string propertyName, object value)
		{
			var isAchievementAchieved = false;
			var temp = new Property();
			temp.PName = propertyName;
			if (Properties.Contains(temp))
			{
				// value must be a boxed int, since unboxing anything else throws
				// InvalidCastException. Unknown names return without saving, and known ones always
				// save.
				Properties[Properties.IndexOf(temp)].PValue = (int)value;
				isAchievementAchieved = CheckForAchievementsHavingPropertyName(propertyName);
			}
			else
			{
				return;
			}
			SaveData();
		}

		public void AssignValueInBatch(string[] propertyNames, int value)
		{
			var isAchievementAchieved = false;
			var tmp = new Property();
			for (var i = 0; i < propertyNames.Length; i++)
			{
				tmp.PName = propertyNames[i];
				if (Properties.Contains(tmp))
				{
					Properties[Properties.IndexOf(tmp)].PValue = value;
					isAchievementAchieved = CheckForNewlyCompletedAchievementsHavingPropertyName(propertyNames[i]);
				}
			}
			if (!isAchievementAchieved)
			{
				SaveData();
			}

		}

		public void AssignValueInBatchWithTag(string propertyTag, int value)
		{
			if (propertyTag == null)
			{
				return;
			}

			var isAchievementAchieved = false;
			for (var i = 0; i < Properties.Count; i++)
			{
				if (Properties[i].Tag == propertyTag)
				{
					Properties[i].PValue = value;
					isAchievementAchieved = CheckForNewlyCompletedAchievementsHavingPropertyName(Properties[i].PName);
				}
			}
			if (!isAchievementAchieved)
			{
				SaveData();
			}
		}

		public void SaveData()
		{
			// Serializing here, on the calling thread, takes the JSON snapshot before the
			// background thread starts.
			DataManager.Instance.Gamedata.achievementData["Achievements"] = JsonConvert.SerializeObject(Achievements);
			DataManager.Instance.Gamedata.achievementData["Properties"] = JsonConvert.SerializeObject(Properties);
			var t = new Thread(WriteInFile);
			t.Start();
		}

		void WriteProcess()
		{
			DataManager.Instance.Gamedata.achievementData["Achievements"] = JsonConvert.SerializeObject(Achievements);
			DataManager.Instance.Gamedata.achievementData["Properties"] = JsonConvert.SerializeObject(Properties);
			WriteInFile();
		}

		void ResetAchievementData()
		{
			// Resources defaults are cleared only when achievementData has no saved entry; saved
			// data stays as loaded. SaveData then stores both lists, so the next load finds saved
			// entries.
			if (string.IsNullOrEmpty(DataManager.Instance.Gamedata.achievementData["Achievements"]))
			{
				for (var i = 0; i < Achievements.Count; i++)
				{
					Achievements[i].AUnlocked = false;
					Achievements[i].Counter = 0;
				}
			}

			if (string.IsNullOrEmpty(DataManager.Instance.Gamedata.achievementData["Properties"]))
			{
				for (var i = 0; i < Properties.Count; i++)
				{
					Properties[i].PValue = 0;
				}
			}

			SaveData();
		}


		/// <summary>
		///  This function is used to load game data
		/// </summary>
		public void LoadData()
		{
			var achievementData = GetFromFile("Achievements");
			var propertyData = GetFromFile("Properties");
			// A null or empty source keeps the current list.
			if (!string.IsNullOrEmpty(achievementData))
			{
				Achievements = JsonConvert.DeserializeObject<List<Achievement>>(achievementData);
			}

			if (!string.IsNullOrEmpty(propertyData))
			{
				Properties = JsonConvert.DeserializeObject<List<Property>>(propertyData);
			}

			// This must follow deserialization so that a first run clears the freshly loaded
			// defaults.
			ResetAchievementData();
		}

		private void Awake()
		{
			// The first instance to wake becomes Instance; later ones leave it unchanged.
			if (Instance == null)
			{
				Instance = this;
			}

		}

		private void OnDisable()
		{
			// this uses Unity's object check, so a destroyed manager does not save.
			if (Application.isPlaying && this)
			{
				SaveData();
			}
		}

		private void Start()
		{
			if (Application.isPlaying == false)
				return;
			LoadData();
			// Runs after LoadData because LoadData replaces the lists. The index dictionaries hold
			// the same objects, so a change made through either view is seen by both, and a
			// duplicate name overwrites the earlier entry.
			for (var i = 0; i < Achievements.Count; i++)
			{
				AchievementList[Achievements[i].AName] = Achievements[i];
			}

			for (var i = 0; i < Properties.Count; i++)
			{
				PropertyList[Properties[i].PName] = Properties[i];
			}

		}

	}
}
