/*
 * Holds the local player's kill counts for players and bots as a shared object saved with Easy
 * Save 2 under "PlayerGameProgressData". The first read of Instance loads the saved copy or
 * creates one with zero counts. Each count setter saves immediately, so an increment such as
 * NoOfBotsKill++ persists at once.
 */
using UnityEngine;
using System;




namespace Ixnenor.MazeMilitia.Gameplaycode
{
	[Serializable]
	public class PlayerGameProgressData
	{

		private int _noOfPlayersKill;
		private int _noOfBotsKill;

		private static PlayerGameProgressData _instance;

		public PlayerGameProgressData()
		{
			if (!ES2.initialised)
			{
				ES2.Init();
			}
		}

		public static PlayerGameProgressData Instance
		{
			get
			{
				if (_instance == null)
				{
					LoadData();
				}

				if (_instance == null)
				{
					_instance = new PlayerGameProgressData();
				}

				return _instance;
			}
		}



		public int NoOfPlayersKill
		{
			get
			{
				return _noOfPlayersKill;
			}
			set
			{
				_noOfPlayersKill = value;
				SaveData();
			}
		}

		public int NoOfBotsKill
		{
			get
			{
				return _noOfBotsKill;
			}
			set
			{
				_noOfBotsKill = value;
				SaveData();
			}
		}

		public void SaveData()
		{
			// Saves the shared instance, so nothing is written until Instance has been read.
			if (ES2.initialised && _instance != null)
			{
				ES2.Save<PlayerGameProgressData>(_instance, "PlayerGameProgressData");
			}
		}


		private static void LoadData()
		{
			if (!ES2.initialised)
			{
				ES2.Init();
			}

			if (ES2.Exists("PlayerGameProgressData"))
			{

				_instance = ES2.Load<PlayerGameProgressData>("PlayerGameProgressData");
			}
		}

	}
}
