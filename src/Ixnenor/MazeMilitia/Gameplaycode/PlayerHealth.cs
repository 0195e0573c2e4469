/*
 * Tracks a player's health and kevlar, applies incoming damage and keeps other clients in step.
 * TakeDamage runs only on the local player or an AI while alive. A pro pack makes kevlar take the
 * hit first; health then drops, and a send happens when the change since the last sent value is
 * large enough or health reaches zero. HealthChanged raises healthValueChanged on the local
 * player, handles death once and credits the last shooter. LateUpdate regenerates health every
 * frame while the component is enabled; OnPlayerDied disables it and OnGameRestart enables it.
 */
using UnityEngine;
using System.Collections;
using System;
using MovementEffects;
using torrelio.ui.mazemilitia;
using Facebook.Unity;
using torrelio.ui.mazemilitia.common;
using com.ixnenor.mazemilitia;
using System.Collections.Generic;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
	/// <summary>
	/// This class is attached in  the root of player. Its a modified version of FPSCharacterHealth script of ES2 and called when player has been hit.
	/// </summary>
	public class PlayerHealth : MonoBehaviour, IPlayerHealthParticipant
    {
        [SerializeField]
        bool _isAi;

        public PlayerManager playerManager;

        public bool hasKevlar;

        /// <summary>
        /// Share of the damage still taken by health while kevlar remains: with kevlar at 50 and a
        /// hit of 20, kevlar falls to 30 and health loses 8.
        /// </summary>
        public float kevlarFactorOnHealthReduction = 0.4f;

        public Action<bool> healthValueChanged;

        public Action kevlarHealthValueChanged;

        private float _health = 100f;

        private float _kevlarHealth = 100f;

        private bool _isLocalPlayer = true;

        private DamageParameters _damageParameters;

        /// <summary>
        /// Number of times a zero health value is sent, 0.2 seconds apart.
        /// </summary>
        public int noOfTimeHealthZeroCall = 3;

        public float medKitHealthIncrease = 30;

        /// <summary>
        /// Set when health first reaches zero so the death handling in HealthChanged runs once;
        /// cleared when health is above zero again.
        /// </summary>
        private bool _onceHealthGotZero;

        /// <summary>
        /// Minimum change from the last sent health that marks a send: with a last sent value of
        /// 97, setting 94 marks nothing, while 91 marks a send and becomes the new last sent value.
        /// </summary>
        public float allowedDifference = 5f;

        private bool _sendData;

        private float _lastSentHealth;

        public PlayerHealthMediator Mediator { get; set; }

        public bool IsAI
        {
            get
            {
                return _isAi;
            }
            set
            {
                _isAi = value;
            }
        }

        public float Health
        {
            get
            {
                return _health;
            }
            set
            {
                _health = value;

                // Tests the unclamped value, so -10 marks a send before being clamped to 0;
                // _sendData stays true until TakeDamage clears it after sending.
                if (FastImplementations.Abs(_lastSentHealth - value) >= allowedDifference || value <= 0)
                {
                    _sendData = true;
                }

                if (_health < 0)
                {
                    _health = 0.0f;
                }

                else if (_health > 100.0f)
                {
                    _health = 100f;
                }

                if (_sendData)
                {
                    _lastSentHealth = _health;
                }

                HealthChanged();
            }
        }

        public float KevlarHealth
        {
            get
            {
                return _kevlarHealth;
            }
            set
            {
                _kevlarHealth = value;

                if (_kevlarHealth < 0)
                {
                    _kevlarHealth = 0.0f;
                }

                if (_kevlarHealth > 100.0f)
                {
                    _kevlarHealth = 100f;
                }

                KevlarHealthChanged();
            }
        }

        private void OnHealthValueChanged(bool showDamage = true)
        {
            if (healthValueChanged != null) healthValueChanged(showDamage);
        }

        private void OnKevlarHealthValueChanged()
        {
            if (kevlarHealthValueChanged != null) kevlarHealthValueChanged();
        }

        /// <summary>
        /// Adds to _health directly, bypassing the Health setter, so there is no clamp, send or
        /// death check here; while the component is enabled, LateUpdate later caps the value at
        /// 100, and listeners are told not to show damage.
        /// </summary>
        public void MedKitUsed()
        {
            _health += medKitHealthIncrease;
            OnHealthValueChanged(false);
        }
        /// <summary>
        /// Applies a value received from the network; an equal value is ignored, otherwise
        /// HealthChanged runs the clamp and death handling.
        /// </summary>
        public void SetHealth(float health)
        {
            DebugHelper.Log("Health is :" + health + " Done for : " + name, GetType().Name);
            if (health != _health)
            {
                _health = health;
                HealthChanged();
            }
        }

        public void SetKevlarHealth(float health)
        {
            _kevlarHealth = health;
            KevlarHealthChanged();
        }

        public void SetLastAmmoShooter(int lastShooterId)
        {
        }

        public void OnPlayerDied()
        {
            enabled = false;
        }

        public void OnGameRestart()
        {
            ResetHealth();
            enabled = true;
        }

        public void OnPlayerSpawned()
        {
            OnGameRestart();
        }

        /// <summary>
        /// Falls back to this player's own object when the last damage had no source transform;
        /// HealthChanged treats that as no killer to credit.
        /// </summary>
        public GameObject GetLastAmmoShooter()
        {
            return _damageParameters.originalSource != null ? _damageParameters.originalSource.gameObject : gameObject;
        }

        public void SetDamageParams(DamageParameters damageParameters)
        {
            _damageParameters = damageParameters;
        }

        public DamageParameters GetDamageParameters()
        {
            return _damageParameters;
        }

        /// <summary>
        /// Take damage here.
        /// </summary>
        /// <param name="damageParameters"></param>
        public void TakeDamage(DamageParameters damageParameters)
        {
            // Remote copies do not apply damage here; their health arrives through SetHealth.
            if (IsLocalPlayer() || IsAI)
            {
				if (playerManager.IsAlive())
				{
					if (playerManager.propackEffector.IsProPackAvailable())
					{
						KevlarHealth -= damageParameters.damage;
						// The test comes after the subtraction, so a hit that empties the kevlar
						// lands at full strength: kevlar 10 and a hit of 20 leave kevlar at 0 and
						// health loses the full 20.
						if (KevlarHealth > 0)
						{
							damageParameters.damage *= kevlarFactorOnHealthReduction;
						}
					}
                    
                    Health -= damageParameters.damage;
                    
                    if (_sendData)
                    {
                        // The setter has already clamped Health to 0 through 100, so the byte cast
                        // stays in range and only drops the fraction.
                        SendPlayerHealthData((byte)(Health <= 0 ? 0 : Health));
                        _sendData = false;
                    }
                }
			}
        }

        public bool IsLocalPlayer()
        {
            return Mediator.IsLocalPlayer();
        }

        /// <summary>
        /// Positive values are sent once, zero goes through the repeating coroutine, and negative
        /// values are not sent.
        /// </summary>
        public void SendPlayerHealthData(float health)
        {
            if (health > 0)
            {
                Mediator.SendPlayerHealthData(health);
            }

            else if (health == 0)
            {
                Timing.RunCoroutine(SendZeroHealthRepeatation());
            }
        }

        IEnumerator<float> SendZeroHealthRepeatation()
        {
            int count = 1;
            // With noOfTimeHealthZeroCall at 3, sends go out at 0, 0.2 and 0.4 seconds; a value of
            // zero or less sends nothing.
            while (count <= noOfTimeHealthZeroCall)
            {
                Mediator.SendPlayerHealthData(0);
                count++;
                yield return Timing.WaitForSeconds(0.2f);
            }

            yield return Timing.WaitForSeconds(0.2f);
        }

        public void SendPlayerKevlarHealthData(float health)
        {
            Mediator.SendPlayerKevlarHealthData(health);
        }

        public void SendLastShooterName(int lastAmooShooterId)
        {
            Mediator.SendLastShooterName(lastAmooShooterId);
        }

        /// <summary>
        /// Anything that is required when health is changed.
        /// </summary>
        private void HealthChanged()
        {
            if (IsLocalPlayer())
            {
                // Only the local player clamps and raises the event here; the death check below
                // runs on every copy.
                if (_health > 100f)
                {
                    _health = 100f;
                }
                else if (_health < 0f)
                {
                    _health = 0f;
                }
                OnHealthValueChanged(true);
            }

            // Returns when death was already handled, so repeated zero values do not run the death
            // handling twice.
            if (_onceHealthGotZero && _health <= 0)
            {
                return;
            }

            if (_health <= 0f)
            {
                _onceHealthGotZero = true;
                _health = 0f;

                playerManager.MakePlayerDead();

                // The shooter is found by its GameObject name, which
                // PlayerId.RegisterToGameManager sets to the player's UniqueId.
                if (GetLastAmmoShooter() && GetLastAmmoShooter() != gameObject)
                {
                    playerManager.playerObjectProvider.GetPlayer(GetLastAmmoShooter().name).YouKilledEnemy(transform);
                }
            }
            else
            {
                _onceHealthGotZero = false;
            }
        }

        /// <summary>
        /// Anything that is required when kevlar health is changed.
        /// </summary>
        private void KevlarHealthChanged()
        {
            if (IsLocalPlayer())
            {
                if (_kevlarHealth > 100f)
                {
                    _kevlarHealth = 100f;
                }
                else if (_kevlarHealth < 0f)
                {
                    _kevlarHealth = 0f;
                }
                OnKevlarHealthValueChanged();
            }

            if (_kevlarHealth <= 0f)
            {
                _kevlarHealth = 0f;
            }
        }

        /// <summary>
        /// Goes through the setters so listeners are notified and HealthChanged clears
        /// _onceHealthGotZero, letting a respawned player die again.
        /// </summary>
        private void ResetHealth()
        {
            Health = 100f;
            KevlarHealth = 100f;
        }

        void Awake()
        {
            PlayerHealthMediator.CreateInstance(this);
        }

        IEnumerator Start()
        {
            _health = 100f;
            _kevlarHealth = 100f;

            yield return new WaitForSeconds(2);
            
            GameManager.gameRestart += OnGameRestart;
        }

        #region Health Slowly Increase

        private float _lastHealth = 100;

        private void LateUpdate()
        {
            // Regenerates healthIncreaseFactor points per second: with a factor of 2 at 60 frames
            // per second, that is about 0.033 per frame.
            _health += Time.deltaTime * torrelio.ui.mazemilitia.DataManager.Instance.healthIncreaseFactor;

            if (_health > 100)
            {
                _health = 100;
            }

            // Raises the event when health has moved more than 1 either way from the last notified
            // value, and on every frame while health sits at 100.
            if (_health - _lastHealth > 1 || _health - _lastHealth < -1 || _health == 100)
            {
                _lastHealth = _health;
                OnHealthValueChanged(false);
            }
        }

        #endregion

        void OnDestroy()
        {
            GameManager.gameRestart -= OnGameRestart;
        }

        IEnumerator<float> SetHealthAfterSomeTime()
        {
            // Sets _health to 100 after half a second, bypassing the setter and its notifications.
            yield return Timing.WaitForSeconds(0.5f);
            _health = 100;
        }
    }


}
