/*
 * Stores the player's name and profile picture name as a shared object saved with Easy Save 2
 * under "PlayerProfileData". Instance loads the saved copy on first use, or starts with both
 * strings empty. Each setter saves the whole object immediately.
 */
using UnityEngine;



namespace Ixnenor.MazeMilitia.Gameplaycode
{
	public class PlayerProfileData
	{

		private static PlayerProfileData _instance;

		private string _playerName = string.Empty;

		private string _playerProfilePictureName = string.Empty;

		public PlayerProfileData()
		{
			if (!ES2.initialised)
			{
				ES2.Init();
			}
		}

		public static PlayerProfileData Instance
		{
			get
			{
				if (_instance == null)
				{
					LoadData();
				}

				if (_instance == null)
				{
					_instance = new PlayerProfileData();
				}
				return _instance;
			}

		}



		public string PlayerName
		{
			get
			{
				return _playerName;
			}
			set
			{
				_playerName = value;
				SaveData();
			}

		}

		public string PlayerProfilePictureName
		{
			get
			{
				return _playerProfilePictureName;
			}
			set
			{
				_playerProfilePictureName = value;
				SaveData();
			}

		}

		public void SaveData()
		{
			if (ES2.initialised && _instance != null)
			{
				ES2.Save<PlayerProfileData>(_instance, "PlayerProfileData");
			}
		}

		/// <summary>
		/// Lets callers tell a stored profile from the empty defaults, since Instance never returns
		/// null.
		/// </summary>
		public bool IsDataSaved()
		{
			return ES2.Exists("PlayerProfileData");
		}


		private static void LoadData()
		{
			if (!ES2.initialised)
			{
				ES2.Init();
			}

			if (ES2.Exists("PlayerProfileData"))
			{

				_instance = ES2.Load<PlayerProfileData>("PlayerProfileData");
			}
		}


	}
}
