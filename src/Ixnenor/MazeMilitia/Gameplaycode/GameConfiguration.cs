/*
 * Keeps the player's settings as one shared object saved with Easy Save 2 under the key
 * "GameConfiguration". The first read of Instance loads the saved copy, or creates a new object
 * with the defaults when nothing is saved. Every property setter writes the whole object back at
 * once, so changes persist without a separate save call.
 */
using UnityEngine;
using System;




namespace Ixnenor.MazeMilitia.Gameplaycode
{
	[Serializable]
	public class GameConfiguration
	{

		/// <summary>
		/// The shared copy. It stays null until Instance is first read.
		/// </summary>
		private static GameConfiguration _instance;
		private float _mouseSensitivity = 1;
		private float _musicVolume = 100;
		private bool _sfxOn = true ;
		private bool _selfDamage = true;

		public GameConfiguration()
		{
			if (!ES2.initialised)
			{
				ES2.Init();
			}
		}

		public static GameConfiguration Instance
		{
			get
			{
				if (_instance == null)
				{
					LoadData();
				}

				if (_instance == null)
				{
					_instance = new GameConfiguration();
				}
				return _instance;
			}

		}



		public float MouseSensitivity
		{
			get
			{
				return _mouseSensitivity;
			}
			set
			{
				_mouseSensitivity = value;
				SaveData();
			}

		}



		public float MusicVolume
		{
			get
			{
				return _musicVolume;
			}
			set
			{
				_musicVolume = value;
				SaveData();
			}

		}


		public bool SfxOn
		{
			get
			{
				return _sfxOn;
			}
			set
			{
				_sfxOn = value;
				SaveData();
			}

		}


		public bool SelfDamage
		{
			get
			{
				return _selfDamage;
			}
			set
			{
				_selfDamage = value;
				SaveData();
			}

		}

		public void SaveData()
		{
			// Writes the shared instance, not necessarily this object, and writes nothing before
			// Instance has been read.
			if (ES2.initialised && _instance != null)
			{
				ES2.Save<GameConfiguration>(_instance, "GameConfiguration");
			}
		}

		public bool IsDataSaved()
		{
			return ES2.Exists("GameConfiguration");
		}


		private static void LoadData()
		{
			if (!ES2.initialised)
			{
				ES2.Init();
			}

			if (ES2.Exists("GameConfiguration"))
			{

				_instance = ES2.Load<GameConfiguration>("GameConfiguration");
			}
		}


	}

}
