/*
 * Records which weapons are unlocked, keyed by weapon name, in a shared object saved with Easy
 * Save 2 under "WeaponData". Instance loads it or creates it on first use, and every change to a
 * lock state saves the whole map.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
	[Serializable]
	public class WeaponData
	{

		private static WeaponData _instance;
		public Dictionary<string,bool> weaponUnlockingData = new Dictionary<string,bool>();



		public WeaponData()
		{
			if (!ES2.initialised)
			{
				ES2.Init();
			}
		}

		public static WeaponData Instance
		{
			get
			{
				if (_instance == null)
				{
					LoadData();
				}

				if (_instance == null)
				{
					_instance = new WeaponData();
				}
				return _instance;
			}

		}






		public void SaveData()
		{
			if (ES2.initialised && _instance != null)
			{
				ES2.Save<WeaponData>(_instance, "WeaponData");
			}
		}

		public void SetWeaponLockState(string weaponName,bool isUnlocked)
		{
			// Adds a new weapon name or overwrites an existing entry; either way the map is saved
			// at once.
			if (!weaponUnlockingData.ContainsKey(weaponName))
			{
				
				weaponUnlockingData.Add(weaponName, isUnlocked);
				SaveData();

			}
			else
			{
				weaponUnlockingData[weaponName] = isUnlocked;
				SaveData();
			}
		}

		public bool IsWeaponUnlocked(string weaponName)
		{
			// A weapon name that was never stored counts as locked.
			if (!weaponUnlockingData.ContainsKey(weaponName))
			{
				return false;
			}
			return weaponUnlockingData[weaponName];
		}




		private static void LoadData()
		{
			if (!ES2.initialised)
			{
				ES2.Init();
			}

			if (ES2.Exists("WeaponData"))
			{

			
				_instance = ES2.Load<WeaponData>("WeaponData");
			}
		}


	}
}
