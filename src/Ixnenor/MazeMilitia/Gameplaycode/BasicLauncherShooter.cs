/*
 * Carries a player's shots between this machine and the network and turns hits into damage. Each
 * Send method acts locally and also forwards through Mediator. Each listener is called with data
 * from another client and returns early on the local player, so the same shot or hit is not
 * applied twice. Damage goes to the target PlayerManager looked up by id, as DamageParameters
 * whose damage is the current weapon's Damage times a bullet or hit count. The Send methods
 * dereference Mediator, so it must be set before they are called.
 */
using UnityEngine;
using MovementEffects;
using com.ixnenor.mazemilitia;
using torrelio.ui.mazemilitia;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// Attach this script as a parent to the player prefab. 
    /// Shooting logic is fully contained within this script as Example_03_WeaponController_Direct.
    /// This script would stay enabled for the entire range of the game.
    /// </summary>
    public class BasicLauncherShooter : MonobehaviorBase, IBasicLauncherShooterParticipant
    {
        /// <summary>
        /// Supplies the weapon manager, the player lookup and the local-player test; most methods
        /// here use it without a null check.
        /// </summary>
        public PlayerManager playerManager;

        [SerializeField]
        bool _isAi;

        /// <summary>
        /// This is the script that we need to access for different properties of weapon. Here we get the script attached with this player prefab for the shooting 
        /// nature of the weapon.
        /// </summary>
		LauncherWeaponBase weapon;

        public BasicLauncherShooterMediator Mediator { get; set; }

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

        public void SetRange(float range)
        {
            playerManager.weaponManager.laserBeam.range = range;
        }

        public bool IsLocalPlayer()
        {
            return playerManager.weaponManager.IsLocalPlayer();
        }

        public void SendBulletDirectionAndPosition(Vector3 bop, Quaternion bd)
        {
            DebugHelper.Log("FireDirection Event Sent from : " + gameObject.name, GetType().Name);

            Mediator.SendBulletDirectionAndPosition(bop, bd);
        }

        // Listener for receive network call
        public void OnSyncBulletDirectionAndPositionListener(Vector3 bop, Quaternion bd)
        {
            DebugHelper.Log("FireDirection Received in : " + gameObject.name, GetType().Name);

            // Returns on the local player so that a shot it sent is not replayed on its own copy.
            if (playerManager.IsLocalPlayer())
                return;

            SetBulletDirectionAndDirectionReceived(bop, bd);
        }

        // Send event to all clients that fire has been pressed
        public void SendFireInfo(int tId, byte aNo)
        {
            DebugHelper.Log("FireInfo Event Sent from : " + gameObject.name, GetType().Name);

            // Only the local player raises FireEvent, but the Mediator send and the local Shoot
            // run on every caller, so the caller's copy deals damage directly.
            if (IsLocalPlayer())
                playerManager.FireEvent();

            Mediator.SendFireInfo(tId, aNo);

            Shoot(tId, aNo);
        }

        // Listener for receive network call
        public void OnSendFireInfoListener(int tId, byte aNo)
        {
            DebugHelper.Log("FireInfo Received in : " + gameObject.name, GetType().Name);

            if (playerManager.IsLocalPlayer())
                return;

            Shoot(tId, aNo);
        }

        // send the information of bullet hit
        public void SendBulletHit(int tId, byte hitCount)
        {
            // Only the local player forwards the hit, yet damage is applied on every caller;
            // remote copies reach ApplyMultipleHitDamage through OnReceiveBulletHit.
            if (IsLocalPlayer())
                Mediator.SendBulletHit(tId, hitCount);

            ApplyMultipleHitDamage(tId, hitCount);
        }

        // Reiceive the information of bullet hit
        public void OnReceiveBulletHit(int tId, byte hitCount)
        {
            if (IsLocalPlayer())
                return;

            ApplyMultipleHitDamage(tId, hitCount);
        }

        public void ApplyDamage(int targetId, int accessoryNo, int bulletCount = 1)
        {
            // Does nothing when playerManager or its current weapon is null, or when the lookup by
            // targetId yields no player.
            PlayerManager player = null;
            if (playerManager != null && playerManager.weaponManager.currentWeapon != null)
            {
                player = playerManager.playerObjectProvider.GetPlayer(targetId);

                if (player)
                {
                    // Damage scales with bulletCount: a weapon Damage of 20 with the default count
                    // of 1 gives 20, and 3 bullets give 60; the weapon id and this transform go
                    // along as the source.
                    DamageParameters dp = new DamageParameters
                    {
                        damage = playerManager.weaponManager.currentWeapon.Damage * bulletCount,
                        detectedAccessoryNo = accessoryNo,
                        sourceId = playerManager.weaponManager.currentWeapon.weaponId,
                        originalSource = myTransform,
                        damageType = DamageParameters.DamageType.bullet
                    };

                    player.Damage(dp);
                }
            }
        }

        /// <summary>
        /// Unlike ApplyDamage, takes no accessory number from the caller and derives it from the
        /// target instead.
        /// </summary>
        private void ApplyMultipleHitDamage(int tId, byte hitCount)
        {
            PlayerManager player = null;
            if (playerManager != null && playerManager.weaponManager.currentWeapon != null)
            {
                player = playerManager.playerObjectProvider.GetPlayer(tId);

                if (player)
                {
                    // detectedAccessoryNo is 1 when the target has a pro pack available and 0
                    // otherwise; with Damage 20 and hitCount 3 the target receives 60.
                    int accessoryCount = (player.propackEffector.IsProPackAvailable()) ? 1 : 0;

                    DamageParameters dp = new DamageParameters
                    {
                        damage = playerManager.weaponManager.currentWeapon.Damage * hitCount,
                        detectedAccessoryNo = accessoryCount,
                        sourceId = playerManager.weaponManager.currentWeapon.weaponId,
                        originalSource = myTransform,
                        damageType = DamageParameters.DamageType.bullet
                    };

                    player.Damage(dp);
                }
            }
        }

        /// <summary>
        /// Tells the weapon manager about the fire first, then applies one bullet of damage to
        /// targetId; the byte accessory number arrives widened to int.
        /// </summary>
        void Shoot(int targetId, int accessoryNo)
        {
            playerManager.weaponManager.OnWeaponFire();
            ApplyDamage(targetId, accessoryNo);
        }

        /// <summary>
        /// Hands the received outer position and rotation to the weapon manager's FireWeapon.
        /// </summary>
        void SetBulletDirectionAndDirectionReceived(Vector3 bulletOuterPosition, Quaternion bulletDirection)
        {
            playerManager.weaponManager.FireWeapon(bulletOuterPosition, bulletDirection);
        }

        /// <summary>
        /// Registers this component with BasicLauncherShooterMediator when the object wakes.
        /// </summary>
        void Awake()
        {
            BasicLauncherShooterMediator.CreateInstance(this);
        }
    }
}
