/*
 * Handles the local-player side of event registration for an EventRegister, connecting input,
 * weapon selection, cameras, managers and in-game UI to the player's events or disconnecting them.
 * RegisterEvent first caches the player's input trigger and weapon selector, then runs three
 * helpers with register set to true. UnRegisterEvent runs the same helpers with false, so each
 * helper keeps its add and remove lists side by side. GameManager and CameraManager hooks are
 * added from MEC coroutines that wait for those singletons, but they are removed directly when the
 * singletons exist. The cached references are the only state kept between the two calls.
 */
using UnityEngine;
using System.Collections;
using torrelio.ui.mazemilitia;
using Assets.Script.AchievementManagers;
using MovementEffects;
using System.Collections.Generic;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class LocalPlayerEventRegister : IEventRegister
    {
        /// <summary>
        /// Cached by RegisterEvent and reused by UnRegisterEvent, so removal targets the same input
        /// trigger even if the player's field changes later.
        /// </summary>
        WeaponsInputTrigger inputTrigger;
        /// <summary>
        /// Both cached references are null until RegisterEvent runs, so UnRegisterEvent needs a
        /// prior RegisterEvent on this instance.
        /// </summary>
        weaponselector weaponselector;

        public LocalPlayerEventRegister()
        {

        }

        #region IEventRegister implementation
        public void RegisterEvent (EventRegister eventRegister)
        {
            // Must come before the helpers, which subscribe to and from these cached objects.
            inputTrigger = eventRegister.playerManager.inputTrigger;
            weaponselector = eventRegister.playerManager.weaponManager.weaponselector;
            RegisterPlayerScripts (true, eventRegister);                     
            RegisterManagerEvents (true, eventRegister);
            RegisterUiEvents (true, eventRegister);
        }
        public void UnRegisterEvent (EventRegister eventRegister)
        {
            // Same order as registration; the handlers removed are those on the objects cached by
            // RegisterEvent.
            RegisterPlayerScripts (false, eventRegister);           
            RegisterManagerEvents (false, eventRegister);
            RegisterUiEvents (false, eventRegister);
        }
        #endregion

        /// <summary>
        /// Adds or removes, depending on register, the links between the player's own components.
        /// The else branch mirrors the if branch handler for handler, so any new line needs its
        /// counterpart there.
        /// </summary>
        void RegisterPlayerScripts (bool register, EventRegister eventRegister)
        {
            if (register) {
                eventRegister.playerManager.playerDied += weaponselector.OnPlayerDied;
                // Movement input drives the animation parameters sent to clients.
                eventRegister.playerManager.fpsController.movementInputDetected 
                    += eventRegister.playerManager.animationController.SendAnimationParametersClientMethod;                
                // Automatic fire from the weapon manager is passed back through the input
                // trigger's fire handler.
                eventRegister.playerManager.weaponManager.eventAutomaticFire += inputTrigger.OnFirePressed;
                inputTrigger.cycleWeaponEvent += weaponselector.OnCycleWeaponPressed;
                eventRegister.playerManager.playerDied += inputTrigger.OnPlayerDied;
                eventRegister.playerManager.weaponManager.weaponChanged += inputTrigger.StopAimer;
                
                // Both the first-person and the third-person camera receive the respawn event.
                eventRegister.playerManager.playerRespawned += eventRegister.playerManager.fpsCamera.OnPlayerRespawn;                
                eventRegister.playerManager.playerRespawned += eventRegister.playerManager.thirdPersonCamera.OnPlayerRespawn;
                // Changes to the selector's switch ability are forwarded to the view manager.
                weaponselector.switchWeaponAbilityChanged += eventRegister.playerManager.playerViewManager.OnViewChangeAbilityChanged;
                eventRegister.playerManager.playerRespawned += weaponselector.OnPlayerRespawn;
            } else {
                eventRegister.playerManager.playerDied -= weaponselector.OnPlayerDied;
                eventRegister.playerManager.fpsController.movementInputDetected 
                    -= eventRegister.playerManager.animationController.SendAnimationParametersClientMethod;
                eventRegister.playerManager.weaponManager.eventAutomaticFire -= inputTrigger.OnFirePressed;
                inputTrigger.cycleWeaponEvent -= weaponselector.OnCycleWeaponPressed;
                eventRegister.playerManager.playerDied -= inputTrigger.OnPlayerDied;
                eventRegister.playerManager.weaponManager.weaponChanged -= inputTrigger.StopAimer;

                eventRegister.playerManager.playerRespawned -= eventRegister.playerManager.fpsCamera.OnPlayerRespawn;
                eventRegister.playerManager.playerRespawned -= eventRegister.playerManager.thirdPersonCamera.OnPlayerRespawn;
                weaponselector.switchWeaponAbilityChanged -= eventRegister.playerManager.playerViewManager.OnViewChangeAbilityChanged;
                eventRegister.playerManager.playerRespawned -= weaponselector.OnPlayerRespawn;
            }
        }

        /// <summary>
        /// Adds or removes links to the game-wide singletons. The two sides differ in shape:
        /// GameManager and CameraManager hooks are added later by coroutines but removed here
        /// directly, each guarded by a check that the singleton exists at that moment.
        /// </summary>
        void RegisterManagerEvents (bool register, EventRegister eventRegister)
        {
            if (register) {
                if(GameModeManager.Instance){
                    // Hooked only if the game mode manager exists when registration runs.
                    eventRegister.playerManager.playerDied += GameModeManager.Instance.OnLocalPlayerDied;
                }
                
                // Both coroutines end with the player's GameObject through CancelWith; if it goes
                // away before a singleton appears, those hooks are never added.
                Timing.RunCoroutine (RegisterGameManagerEvents (eventRegister).CancelWith (eventRegister.gameObject));
                Timing.RunCoroutine (RegisterCameraManagerEvents (eventRegister).CancelWith (eventRegister.gameObject));
                if (IAPurchaser.Instance) {
                    // Pro pack purchases reach this player's propack effector.
                    IAPurchaser.Instance.propackPurchased += eventRegister.playerManager.propackEffector.PropackPurchased;
                }
                if (AchievementManager.Instance) {
                    // killedEnemiesWithoutDeath events are passed to the achievement manager's
                    // AssignValue.
                    eventRegister.playerManager.killedEnemiesWithoutDeath += AchievementManager.Instance.AssignValue;
                }
            } else {
                if(GameModeManager.Instance){
                    eventRegister.playerManager.playerDied -= GameModeManager.Instance.OnLocalPlayerDied;
                }
                // Removes what RegisterGameManagerEvents added; if the coroutine has not
                // subscribed yet, these removals are no-ops.
                if (GameManager.Instance) {
                    eventRegister.playerManager.playerRespawned -= GameManager.Instance.OnLocalPlayerRespawn;
                    GameManager.Instance.freezeTimePassed -= eventRegister.playerManager.weaponManager.OnFreezeTimePassed;                   
                    // Mirrors the minimap null check made at registration.
                    if (GameManager.Instance.minimap != null) {
                        GameManager.Instance.minimap.minimapSwitched -= eventRegister.playerManager.weaponManager.laserBeam.OnMinimapSwitched;
                    }
                    GameManager.Instance.freezeTimePassed -= eventRegister.playerManager.OnFreezeTimePassed;
                }
                // Removes what RegisterCameraManagerEvents added.
                if (CameraManager.Instance) {
                    eventRegister.playerManager.playerRespawned -= CameraManager.Instance.OnLocalPlayerSpawned;
                    if (CameraManager.Instance.playerCamera2D != null) {
                        eventRegister.playerManager.playerRespawned -= CameraManager.Instance.playerCamera2D.OnPlayerRespawn;
                    }
                    // Removed on every call, matching the unconditional add in the coroutine.
                    weaponselector.switchWeaponAbilityChanged -= CameraManager.Instance.OnCameraModeChangeAbilityChanged;
                    eventRegister.playerManager.propackEffector.landmineVisibilityChanged -= CameraManager.Instance.OnLandmineVisibilityChanged;
                }
                if (IAPurchaser.Instance) {
                    IAPurchaser.Instance.propackPurchased -= eventRegister.playerManager.propackEffector.PropackPurchased;
                }
                if (AchievementManager.Instance) {
                    eventRegister.playerManager.killedEnemiesWithoutDeath -= AchievementManager.Instance.AssignValue;
                }
            }
        }

        /// <summary>
        /// Waits for GameManager, yielding twice per check, then hooks the respawn, freeze-time and
        /// minimap events; the minimap link is skipped when the minimap is null.
        /// </summary>
        IEnumerator<float> RegisterGameManagerEvents (EventRegister eventRegister)
        {
            while (GameManager.Instance == null) {
                yield return 0f;
                yield return 0f;
            }
            if (GameManager.Instance) {
                eventRegister.playerManager.playerRespawned += GameManager.Instance.OnLocalPlayerRespawn;
                GameManager.Instance.freezeTimePassed += eventRegister.playerManager.weaponManager.OnFreezeTimePassed;
                if (GameManager.Instance.minimap != null) {
                    GameManager.Instance.minimap.minimapSwitched += eventRegister.playerManager.weaponManager.laserBeam.OnMinimapSwitched;
                }
                // freezeTimePassed gets both the weapon manager's handler and the player manager's
                // handler, in that order, so the weapon manager's handler runs first.
                GameManager.Instance.freezeTimePassed += eventRegister.playerManager.OnFreezeTimePassed;
            }
        }

        /// <summary>
        /// Waits for CameraManager the same way, then links respawn, weapon-switch ability and
        /// landmine visibility to it; the 2D camera respawn hook is added only when that camera
        /// exists.
        /// </summary>
        IEnumerator<float> RegisterCameraManagerEvents (EventRegister eventRegister)
        {
            while (CameraManager.Instance == null) {
                yield return 0f;
                yield return 0f;
            }
            if (CameraManager.Instance) {
                eventRegister.playerManager.playerRespawned += CameraManager.Instance.OnLocalPlayerSpawned;
                if (CameraManager.Instance.playerCamera2D) {
                    eventRegister.playerManager.playerRespawned += CameraManager.Instance.playerCamera2D.OnPlayerRespawn;
                }
                weaponselector.switchWeaponAbilityChanged += CameraManager.Instance.OnCameraModeChangeAbilityChanged;
                eventRegister.playerManager.propackEffector.landmineVisibilityChanged += CameraManager.Instance.OnLandmineVisibilityChanged;
            }
        }

        /// <summary>
        /// Adds or removes links between the player and the in-game UI, all inside a check that
        /// MainMenuManager exists at that moment, plus the pro pack timers found under
        /// StartScreenUIManager.
        /// </summary>
        void RegisterUiEvents (bool register, EventRegister eventRegister)
        {
            if (register) {
                if (MainMenuManager.Instance) {
                    #region Weapon Selection
                    // UI requests go to the weapon manager: upgrades, non-launcher weapon requests
                    // and weapon-set change requests, the last two sharing OnWeaponRequested.
                    MainMenuManager.Instance.gunSelectPanel.upgradeWeapon += eventRegister.playerManager.weaponManager.UpdateWeaponDamage;
                    MainMenuManager.Instance.inGamePlayui.nonLauncherWeaponRequested += eventRegister.playerManager.weaponManager.OnWeaponRequested;
                    WeaponSetManager.Instance.weaponChangeRequest += eventRegister.playerManager.weaponManager.OnWeaponRequested;
                    #endregion

                    #region health Registration
                    // Health and kevlar changes go out to the gameplay UI.
                    eventRegister.playerManager.playerHealth.healthValueChanged += MainMenuManager.Instance.inGamePlayui.ShowHealth;
                    eventRegister.playerManager.playerHealth.kevlarHealthValueChanged += MainMenuManager.Instance.inGamePlayui.ShowKevlarHealth;
                    #endregion

                    #region dead and alive registration
                    eventRegister.playerManager.playerDied += MainMenuManager.Instance.inGamePlayui.OnLocalPlayerDied;
                    eventRegister.playerManager.playerRespawned += MainMenuManager.Instance.inGamePlayui.OnLocalPlayerSpawned;
                    #endregion

                    #region wonround stop clock
                    // Winning a round stops the UI's round countdown.
                    eventRegister.playerManager.wonRound += MainMenuManager.Instance.inGamePlayui.StopRoundTimeCountDown;
                    #endregion

                    #region Notification Call [th free point or pts increase ]
                    eventRegister.playerManager.notificationCall += MainMenuManager.Instance.inGamePlayui.ShowNotificationBlink;
                    #endregion

                    eventRegister.playerManager.playerRespawned += MainMenuManager.Instance.scoreboardPanel.OnLocalPlayerRespawn;

                    // The respawn panel waits for the third-person camera's death effect to
                    // finish.
                    eventRegister.playerManager.thirdPersonCamera.deadCameraEffectCompleted 
                    += MainMenuManager.Instance.inGamePlayui.respawningUiPanel.OnDeadCameraEffectCompleted;
                    // Weapon-switch ability changes go to both the gun status widget and the
                    // respawn screen.
                    weaponselector.switchWeaponAbilityChanged += MainMenuManager.Instance.inGamePlayui.gunStatus.SwitchWeaponAbilityChanged;
                    weaponselector.switchWeaponAbilityChanged += MainMenuManager.Instance.inGameRespawn.SwitchWeaponAbilityChanged;

                    #region Use MedKit
                    // Medkit use from the UI is handled by the player's health component.
                    MainMenuManager.Instance.inGamePlayui.medKitUsed += eventRegister.playerManager.playerHealth.MedKitUsed;
                    #endregion

                    // Ammo and in-game gun purchases made in menus reach the weapon manager.
                    MainMenuManager.Instance.weaponAmmoPurchased += eventRegister.playerManager.weaponManager.AmmoPurchased;
                    MainMenuManager.Instance.inGameRespawn.inGameGunPurchased += eventRegister.playerManager.weaponManager.OnInGameWeaponPurchased;

                    // onePlayerDied also feeds the respawn screen's DeadEntry, alongside the
                    // panels hooked in EventRegister's shared registration.
                    eventRegister.playerManager.onePlayerDied += MainMenuManager.Instance.inGameRespawn.DeadEntry;
                }
                if (StartScreenUIManager.Instance) {
                    // Passing true includes inactive children, so timers on hidden panels are
                    // wired too.
                    ProPackTimer[] proPackTimers = StartScreenUIManager.Instance.GetComponentsInChildren<ProPackTimer> (true);
                    // Each timer's start and stop events drive the propack effector.
                    for (int i = 0; i < proPackTimers.Length; i++) {
                        proPackTimers [i].propackTimerStart += eventRegister.playerManager.propackEffector.OnPropackTimerStart;
                        proPackTimers [i].propackTimerStop += eventRegister.playerManager.propackEffector.OnPropackTimerStop;
                    }
                }
            } else {
                // If MainMenuManager no longer exists here, none of these removals run.
                if (MainMenuManager.Instance) {
                    #region Weapon Selection
                    MainMenuManager.Instance.gunSelectPanel.upgradeWeapon -= eventRegister.playerManager.weaponManager.UpdateWeaponDamage;
                    MainMenuManager.Instance.inGamePlayui.nonLauncherWeaponRequested -= eventRegister.playerManager.weaponManager.OnWeaponRequested;
                    WeaponSetManager.Instance.weaponChangeRequest -= eventRegister.playerManager.weaponManager.OnWeaponRequested;
                    #endregion

                    #region health Registration
                    eventRegister.playerManager.playerHealth.healthValueChanged -= MainMenuManager.Instance.inGamePlayui.ShowHealth;
                    eventRegister.playerManager.playerHealth.kevlarHealthValueChanged -= MainMenuManager.Instance.inGamePlayui.ShowKevlarHealth;
                    #endregion

                    #region dead and alive registration
                    eventRegister.playerManager.playerDied -= MainMenuManager.Instance.inGamePlayui.OnLocalPlayerDied;
                    eventRegister.playerManager.playerRespawned -= MainMenuManager.Instance.inGamePlayui.OnLocalPlayerSpawned;
                    #endregion

                    #region wonround stop clock
                    eventRegister.playerManager.wonRound -= MainMenuManager.Instance.inGamePlayui.StopRoundTimeCountDown;
                    #endregion

                    #region Notification Call [th free point or pts increase ]
                    eventRegister.playerManager.notificationCall -= MainMenuManager.Instance.inGamePlayui.ShowNotificationBlink;
                    #endregion

                    eventRegister.playerManager.playerRespawned -= MainMenuManager.Instance.scoreboardPanel.OnLocalPlayerRespawn;

                    eventRegister.playerManager.thirdPersonCamera.deadCameraEffectCompleted 
                    -= MainMenuManager.Instance.inGamePlayui.respawningUiPanel.OnDeadCameraEffectCompleted;

                    weaponselector.switchWeaponAbilityChanged -= MainMenuManager.Instance.inGamePlayui.gunStatus.SwitchWeaponAbilityChanged;
                    weaponselector.switchWeaponAbilityChanged -= MainMenuManager.Instance.inGameRespawn.SwitchWeaponAbilityChanged;

                    #region Use MedKit
                    MainMenuManager.Instance.inGamePlayui.medKitUsed -= eventRegister.playerManager.playerHealth.MedKitUsed;
                    #endregion

                    MainMenuManager.Instance.weaponAmmoPurchased -= eventRegister.playerManager.weaponManager.AmmoPurchased;
                    MainMenuManager.Instance.inGameRespawn.inGameGunPurchased -= eventRegister.playerManager.weaponManager.OnInGameWeaponPurchased;

                    eventRegister.playerManager.onePlayerDied -= MainMenuManager.Instance.inGameRespawn.DeadEntry;
                }
                if (StartScreenUIManager.Instance) {
                    // Queries the children again, so removal reaches the timers present now,
                    // inactive ones included.
                    ProPackTimer[] proPackTimers = StartScreenUIManager.Instance.GetComponentsInChildren<ProPackTimer> (true);
                    for (int i = 0; i < proPackTimers.Length; i++) {
                        proPackTimers [i].propackTimerStart -= eventRegister.playerManager.propackEffector.OnPropackTimerStart;
                        proPackTimers [i].propackTimerStop -= eventRegister.playerManager.propackEffector.OnPropackTimerStop;
                    }
                }
            }
        }
    }
}
