/*
 * Turns the local player's buttons and keyboard into weapon events every frame, and weapons
 * subscribe to those events. Fire, remote fire, reload, grenade and weapon cycling go through
 * public delegates. Each aim button toggles a coroutine that keeps raising the aim event until it
 * is stopped. Death and game restart stop both aim coroutines.
 */
namespace Ixnenor.MazeMilitia.Gameplaycode
{
    using UnityEngine;
    using MovementEffects;
    using System.Collections.Generic;
    using CnControls;
    using System.Collections;

    public class WeaponsInputTrigger : MonoBehaviour
    {
        public Transform myTransform;

        public PlayerManager playerManager;

        /// <summary>
        /// Handles for the two aim loops: _aimer comes from CnAim and also runs the camera command,
        /// while _aimer1 comes from CnAim1 and does not.
        /// </summary>
        private CoroutineHandle _aimer;
        private CoroutineHandle _aimer1;
        public ICommand aimWeaponCameraCommand;

        private bool _isAimerStarted;
        private bool _isAimer1Started;

        public WeaponCommonProperties.WeaponEvents fireEvent;
        public WeaponCommonProperties.WeaponEvents reloadEvent;
        public WeaponCommonProperties.WeaponEvents aimEvent;
        public WeaponCommonProperties.WeaponEvents throwGrenadeEvent;
        public WeaponCommonProperties.WeaponEvents cycleWeaponEvent;
        public WeaponCommonProperties.WeaponEvents aimerStoppedEvent;
        public WeaponCommonProperties.WeaponEvents remoterFire;
        
        public void OnRemoterFire()
        {
            if (remoterFire != null)
            {
                remoterFire();
            }
        }

        public void OnFirePressed()
        {
            if (fireEvent != null)
            {
                fireEvent();
            }
        }

        public void OnReloadPressed()
        {
            if (reloadEvent != null)
            {
                reloadEvent();
            }
        }

        public void OnThrowGrenadePressed()
        {
            if (throwGrenadeEvent != null)
            {
                throwGrenadeEvent();
            }
        }

        public void OnAimPressed()
        {
            if (aimEvent != null)
            {
                aimEvent();
            }
        }

        public void OnCycleWeaponsPressed()
        {
            if (cycleWeaponEvent != null)
            {
                cycleWeaponEvent();
            }
        }

        public void OnAimerStoppedEvent()
        {
            if (aimerStoppedEvent != null) { 
             aimerStoppedEvent();
             } 
        }

        public void OnPlayerDied()
        {
            StopAimer1();
            StopAimer();
        }

        public void OnGameRestart()
        {
            StopAimer1();
            StopAimer();
        }

        public void StopAimer1()
        {
            Timing.KillCoroutines(_aimer1);
            _isAimer1Started = false;
        }

        public void StopAimer()
        {
            Timing.KillCoroutines(_aimer);
            _isAimerStarted = false;
        }

        public void StartAimer1()
        {
            // Update calls this only while the flag is false, which keeps a single loop behind the
            // handle.
            _aimer1 = Timing.RunCoroutine(Aimer());
            _isAimer1Started = true;
        }

        public void StartAimer()
        {
            _aimer = Timing.RunCoroutine(Aimer());
            // aimWeaponCameraCommand must be set before CnAim is pressed; it runs once, when this
            // loop starts.
            aimWeaponCameraCommand.Execute();
            _isAimerStarted = true;
        }

        // Use this for initialization
        void Awake()
        {
            myTransform = transform;
        }

        IEnumerator Start()
        {
            yield return new WaitForSeconds(2.0f);
            // Listening for restart begins two seconds after Start; removing the handler in
            // OnDestroy does nothing if it was never added.
            GameManager.gameRestart += OnGameRestart;
        }

        // Update is called once per frame
        void Update()
        {
            // playerManager must be assigned; remote players read no input.
            if (!playerManager.IsLocalPlayer())
            {
                return;
            }

            // Holding LeftControl raises both fire and remote fire on every frame it is held.
            if (CnInputManager.GetButtonClick("CnFire") || Input.GetKey(KeyCode.LeftControl))
            {
                OnFirePressed();
            }

            if (CnInputManager.GetButtonClick("CnRFire") || Input.GetKey(KeyCode.LeftControl))
            {
                OnRemoterFire();
            }

            if (CnInputManager.GetButtonDown("CnReload"))
            {
                OnReloadPressed();
            }

            if (CnInputManager.GetButtonDown("CnAim"))
            {
                // Toggle: the first press starts the loop, and the next press stops it and raises
                // aimerStoppedEvent. StartAimer and StopAimer set the same flag themselves.
                if (!_isAimerStarted)
                {
                    StartAimer();
                    _isAimerStarted = true;
                }
                else
                {
                    StopAimer();
                    OnAimerStoppedEvent();
                    _isAimerStarted = false;
                }
            }

            if (CnInputManager.GetButtonDown("CnThrowGrenade"))
            {
                OnThrowGrenadePressed();
            }

            if (CnInputManager.GetButtonDown("CnCycleWeapons"))
            {
                OnCycleWeaponsPressed();
            }

            if (CnInputManager.GetButtonDown("CnAim1"))
            {
                // Same toggle for the second aim loop, but stopping it raises no stopped event.
                if (!_isAimer1Started)
                {
                    StartAimer1();
                    _isAimer1Started = true;
                }
                else
                {
                    StopAimer1();
                    _isAimer1Started = false;
                }
            }
        }

        /// <summary>
        /// Yields 0 after each raise, so aimEvent keeps firing once per coroutine step until the
        /// handle is killed.
        /// </summary>
        IEnumerator<float> Aimer()
        {
            while (true)
            {
                OnAimPressed();
                yield return 0.0f;
            }
        }

        private void OnDestroy()
        {
            GameManager.gameRestart -= OnGameRestart;
        }
    }
}
