/*
 * Passes a player's gameplay events (death, camera mode change, kills, damage, reloads, firing,
 * weapon switches and the targeting calls) on to that player's own UI widgets. On non-local
 * players the whole object is destroyed, and only the local player's manager is initialized.
 * Initialize hands this manager to the reload and clip indicators so they can call back into it.
 * The last weapon type passed to OnWeaponChanged decides whether the reload fill runs and whether
 * the clip counter is fed.
 */
using Ixnenor.MazeMilitia.Gameplaycode;
using System;
using System.Collections.Generic;


namespace Ixnenor.MazeMilitia.Gameplaycode{

    public class PlayerUiManager : MonobehaviorBase{

        /*
            Attach player specific ui and references to the player here
        */
        public PlayerIndicatorCanvas playerIndicator;
        public DamageHUD damageHud;
        public KillRewardShower killRewardShower;
        public CrosshairController crosshairController;
        public ReloadingIndicatorUI reloadIndicatorUi;
        public GunClipIndicator gunClipIndicator;
        /// <summary>
        /// Holds the enum's default value until the first OnWeaponChanged call.
        /// </summary>
        WeaponType weaponType;
        /// <summary>
        /// Only weapon types in this list get the reload fill and the clip counter; by default that
        /// is just Range.
        /// </summary>
        public List<WeaponType> allowedWeaponTypes =new List<WeaponType> () {WeaponType.Range};

        public  void OnLocalPlayerDied(){
            reloadIndicatorUi.OnLocalPlayerDied ();
        }

        public void OnCameraModeChanged(){
            playerIndicator.OnCameraModeChanged (GameManager.Instance.CameraMode);
        }


        public void YouKilledEnemy(){
            killRewardShower.ShowKillReward ();
        }


        /// <summary>
        /// Shows the clip indicator for the current weapon type, which PlayerBhagiGayo hides again.
        /// </summary>
        public void PlayerPakdayo(PlayerManager targetPlayer){
             playerIndicator.HavePlayerBatav (targetPlayer);
            EnableGunClipIndicator ();
        }

        public void PlayerBhagiGayo(PlayerManager targetPlayer){
            playerIndicator.HaveSantaiJa (targetPlayer);
            EnableGunClipIndicator (false);
        }

        public void AmNotLocalPlayer(){
                UnityEngine.GameObject.Destroy (this.gameObject);
        }

        public void AmLocalPlayer(PlayerManager player){
            Initialize (player);
        }

        public void Initialize(PlayerManager player){
            playerIndicator.Initialize (player);
            // Has to run before any reload finishes, because the reload indicator calls
            // ReloadCompleted on this manager.
            reloadIndicatorUi.Initialize (this);
            gunClipIndicator.Initialize (this);

        }

        public void DamageTaken(DamageParameters parameters){
            damageHud.DamageTaken (parameters);
        }

        public void StartReloading(float reloadTime){
            if (allowedWeaponTypes.Contains (weaponType)){
                reloadIndicatorUi.StartReloading (reloadTime);
            }
            // The clip indicator is told about every reload and then hidden, whatever the weapon
            // type.
            gunClipIndicator.ReloadEvent ();
            EnableGunClipIndicator (false);
        }

        public void ReloadCompleted(){
        }

        public void OnWeaponChanged(int clipsize ,int currentAmmo,WeaponType type ){
            weaponType = type;
            if(allowedWeaponTypes.Contains (weaponType)){
                gunClipIndicator.OnWeaponChanged (clipsize, currentAmmo);
            }else{
                // For types not in the list, the clip counts are left unchanged and the indicator
                // is just hidden.
                EnableGunClipIndicator (false);
            }
        }

        public void FireEvent(){
            EnableGunClipIndicator ();
            gunClipIndicator.FireEvent ();
        }

        void EnableGunClipIndicator(bool enableClip = true ){
            gunClipIndicator.EnableGunClip (weaponType, enableClip);
        }

    }
    
}
