/*
 * Tracks in-match mission credits, kept between 0 and 16000, and exposes game cash read from
 * CurrencyData. Gameplay events such as kills, heart shots, bomb plants, shots and new rounds add
 * their configured amounts through CreditMissionCredits, and purchases subtract through
 * DebitMissionCredits. Every change goes through the MissionCredits setter, which clamps the value
 * and then raises missionCreditsUpdated.
 */
using UnityEngine;
using System;

namespace Ixnenor.MazeMilitia.Gameplaycode 
{
    public class CurrencyManager : MonoBehaviour 
    {
        public static CurrencyManager Instance;

		public int incrementMissionCreditsOnKill = 0;
		public int incrementMissionCreditsOnHeartShot = 1000;
		public int incrementMissionCreditsOnBombPlant = 2000;
        public int incrementMissionCreditsOnNextRound = 0;
		public int incrementGameDollarsOnNextRound = 300;

		public Action<int> missionCreditsUpdated;
		public Action<int> gameCashUpdated;
		
		
		
		[Header("Not in Use Right Now")]
        public int incrementGameCashOnKill = 0;
		
        public int incrementGameCashOnWinning = 0;
		
        public int incrementMissionCreditsOnWinning = 0;


        private int _missionCredits;
        /// <summary>
        /// Reads CurrencyData.Instance.GameDollars on each get, so this class holds no cash balance
        /// of its own.
        /// </summary>
        public int GameCash
		{
			get
			{
				return CurrencyData.Instance.GameDollars;
			}
			
			set
			{
			}
		}

        public int MissionCredits
        {
            get
            {
                return _missionCredits;
            }

            set
            {
                _missionCredits = value;

                // The clamp runs after assignment. Adding a 1000 heart shot to 15500 gives 16500,
                // stored as 16000, and a 3000 purchase from 2000 gives -1000, stored as 0. The
                // event fires with the clamped value even when nothing changed.
                if (_missionCredits < 0)
                {
                    _missionCredits = 0;
                }
				
				if(_missionCredits > 16000)
				{
					_missionCredits = 16000;
				}

                OnMissionCreditsUpdated(_missionCredits);
            }
        }

       
        void OnMissionCreditsUpdated(int amount)
		{
            if (missionCreditsUpdated != null)
            {
                missionCreditsUpdated(amount);
            }
		}
		
		void OnGameCashUpdated(int amount)
		{
			if(gameCashUpdated != null)
			{
				gameCashUpdated(amount); 
			}
		}
		
		public void OnMissionCreditValueChanged(int amount)
		{
			// Goes through the property, so incoming values are clamped and listeners are
			// notified.
			this.MissionCredits = amount;
		}

        public void NextRound()
        {
            CreditMissionCredits(incrementMissionCreditsOnNextRound);
        }

        public void WonRound()
        {

        }

        public void KilledEnemy()
        {
            CreditMissionCredits(incrementMissionCreditsOnKill);
        }
		
		public void HeartShot()
		{
            CreditMissionCredits(incrementMissionCreditsOnHeartShot);
		}
		
		public void BombPlant()
		{
            CreditMissionCredits(incrementMissionCreditsOnBombPlant);
		}

        public void Shot()
        {
            // Credits the local player's current weapon damage, truncated toward zero by the cast,
            // so 27.8 adds 27. GameManager.Instance.LocalPlayer and its current weapon must be
            // set.
            CreditMissionCredits((int)GameManager.Instance.LocalPlayer.weaponManager.currentWeapon.Damage);
        }

        public void PurchasedWeaponInMission(int amount)
        {
            DebitMissionCredits(amount);
        }

        private void CreditMissionCredits(int amount)
        {
            MissionCredits += amount;
        }

        private void DebitMissionCredits(int amount)
        {
            MissionCredits -= amount;
        }

        private void CreditGameCash(int amount)
        {
            GameCash += amount;
        }

        private void DebitGameDollars(int amount)
        {
            GameCash -= amount;
        }

        void Awake()
        {
            // The first Awake wins; later instances leave Instance pointing at the original.
            if(Instance == null)
            {
                Instance = this;
            }
            
        }
    }
}
