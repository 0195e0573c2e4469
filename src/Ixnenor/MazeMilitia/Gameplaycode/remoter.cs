/*
 * First-person remote bomb, the twin of remoterThirdPerson. The first fire press places a pooled
 * remotebomb (owner, damage and weapon id of this weapon; on the "LandmineSelf" layer) and raises
 * remoterPlaced; the next press detonates every placed bomb, after which a new bomb is taken from
 * the reserve. Placed bombs are handed to the third-person view through syncRemoteBombs, and
 * usableCountUsed fires once the usage limit is spent. Respawn and the round limit clear the bombs.
 */
using System;
using System.Collections.Generic;
using MovementEffects;
using PathologicalGames;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// One fire input does one of two things: it detonates when bombs are out and places a bomb
    /// when none are; _isBusy keeps placing, detonating and reloading from overlapping.
    /// </summary>
    public class remoter : MonobehaviorBase, IWeaponFunctions
    {
        public delegate void SyncRemoteBombs(List<remotebomb> detonators);

        public Transform handbomb;
        public Transform bombprefab;
        public Transform bombposition;
        public Transform grenadethrower;
        public Transform player;
        public RPGHelper aimHelper;
        public AnimationClip placeAnim;
        public AnimationClip fireAnim;
        public string placeSound;
        public string fireSound;
        public string readySound;
        public string reloadSound;
        /// <summary>
        /// Seconds that placebomb, setfire and setreload each hold _isBusy.
        /// </summary>
        public float placeWaitTime = 0.5f;
        public float fireWaitTime = 1f;
        public float reloadWaitTime = 1f;
        public float damage;
        /// <summary>
        /// With the defaults there is one bomb in the clip and two in reserve, so three placements
        /// before the weapon is empty.
        /// </summary>
        public int ammo = 2;
        public int currentammo = 1;
        public int clipSize = 1;
        /// <summary>
        /// Copied from WeaponCommonProperties in Awake and checked only while usageLimitApplied is
        /// true.
        /// </summary>
        public int usageLimit;
        public int usageCount;
        /// <summary>
        /// Bombs that are placed and not yet detonated; OnSyncRemoteBombsListener can also replace
        /// the whole list.
        /// </summary>
        public List<remotebomb> detonators = new List<remotebomb>();

        public SyncRemoteBombs syncRemoteBombs;
        public Action remoterPlaced;
        public Action usableCountUsed;

        private weaponselector inventory;
        private playercontroller playercontrol;
        private WeaponCommonProperties weaponProperties;
        private Animation myanimation;
        private bool usageLimitApplied;
        /// <summary>
        /// Set for the whole of each place, detonate and reload coroutine; Update accepts no fire
        /// press and no reload while it is set.
        /// </summary>
        private bool _isBusy;

        public bool FireInput { get; set; }
        public bool ReloadInput { get; set; }
        public bool ThrowGrenadeInput { get; set; }
        public bool AimInput { get; set; }
        public bool HasAuthorityToUse { get; set; }

        void Awake()
        {
            weaponProperties = GetComponent<WeaponCommonProperties>();
            weaponProperties.SetAmmoCount(currentammo, ammo);
            weaponProperties.Damage = damage;
            // The bomb registers as first-person; remoterThirdPerson is the other view.
            weaponProperties.RegisterWeaponFunctions(this, true);
            usageLimitApplied = weaponProperties.usageLimitApplied;
            usageLimit = weaponProperties.usageLimit;
            if (player == null)
            {
                player = myTransform.root;
            }
            playercontrol = player.GetComponent<playercontroller>();
        }

        void OnEnable()
        {
            onstart();
        }

        void Update()
        {
            if (!HasAuthorityToUse)
            {
                return;
            }

            if (ThrowGrenadeInput && inventory.grenade > 0 && Time.timeSinceLevelLoad > inventory.lastGrenade + 1)
            {
                inventory.lastGrenade = Time.timeSinceLevelLoad;
                ThrowGrenade();
            }
            else if (FireInput && !_isBusy)
            {
                // Placed bombs take priority: a press detonates them even when the clip holds
                // another bomb.
                if (detonators.Count > 0)
                {
                    fire();
                }
                else if (currentammo > 0 && (!usageLimitApplied || usageCount < usageLimit))
                {
                    // A bomb is placed only with a loaded clip and, under a limit, with placements
                    // left; with usageLimit 3 and usageCount 3 the press only dry-fires.
                    Timing.RunCoroutine(placebomb().CancelWith(gameObject));
                }
                else
                {
                    // Unlike the pistol, a dry fire here does not start a reload.
                    AudioManager.Instance.PlaySFXIfNotPlaying("dryfire", myTransform, 100);
                }
            }
            else if (ReloadInput && currentammo < clipSize && ammo > 0 && detonators.Count == 0)
            {
                // Reloading is blocked while bombs are out; this check is reload()'s only gate
                // from input, since reload() has none of its own.
                reload();
            }

            FireInput = false;
            ReloadInput = false;
            ThrowGrenadeInput = false;
            AimInput = false;
        }

        private void onstart()
        {
            if (inventory == null)
            {
                inventory = player.GetComponent<weaponselector>();
            }
            inventory.InitCurrentWeaponAmmo(ammo);
            inventory.ShowAim(false);
            // The bomb shows in the hand only when none is placed and the clip is loaded.
            handbomb.gameObject.SetActive(detonators.Count == 0 && currentammo > 0);
            AudioManager.Instance.PlaySFX(readySound, myTransform, 100);
        }

        private IEnumerator<float> placebomb()
        {
            _isBusy = true;
            inventory.StateChangeTrigger("PlaceBomb");
            AudioManager.Instance.PlaySFX(placeSound, myTransform, 100);
            PlayClip(placeAnim);
            // The clip goes down at the press, before the wait; the bomb itself appears only after
            // placeWaitTime.
            currentammo--;
            inventory.CurrentAmmo = currentammo;
            yield return Timing.WaitForSeconds(placeWaitTime);

            handbomb.gameObject.SetActive(false);
            // Taken from the "Bullet" pool at bombposition with a random rotation.
            Transform bombInstance = PoolManager.Pools["Bullet"].Spawn(bombprefab, bombposition.position, UnityEngine.Random.rotation);
            // The scale follows the owner: a root x-scale of 0.5 gives a bomb of scale 1.
            bombInstance.localScale = Constants.vector3One * myTransform.root.localScale.x * 2;
            bombInstance.gameObject.SetLayer(LayerMask.NameToLayer("LandmineSelf"), true);
            remotebomb bomb = bombInstance.GetComponent<remotebomb>();
            bomb.owner = myTransform.root.gameObject;
            // The damage comes from weaponProperties.Damage, not from this class's damage field.
            bomb.damage = weaponProperties.Damage;
            bomb.sourceWeaponId = weaponProperties.weaponId;
            detonators.Add(bomb);

            // Placements are counted, not detonations.
            usageCount++;
            // Views are synced before remoterPlaced fires, so listeners already see the new bomb.
            OnSyncRemoteBombs();
            OnRemoterPlaced();
            _isBusy = false;
        }

        public void fire()
        {
            inventory.FireWeapon();
            Timing.RunCoroutine(setfire().CancelWith(gameObject));
        }

        /// <summary>
        /// Null entries are skipped, and the list is cleared and synced as empty before the wait.
        /// </summary>
        private IEnumerator<float> setfire()
        {
            _isBusy = true;
            for (int i = 0; i < detonators.Count; i++)
            {
                if (detonators[i] != null)
                {
                    detonators[i].detonate();
                }
            }
            detonators.Clear();
            OnSyncRemoteBombs();
            AudioManager.Instance.PlaySFX(fireSound, myTransform, 100);
            PlayClip(fireAnim);
            yield return Timing.WaitForSeconds(fireWaitTime);

            _isBusy = false;
            // The limit event fires only after the detonation that follows the last allowed
            // placement.
            if (usageLimitApplied && usageCount >= usageLimit)
            {
                OnUsableCountUsed();
            }
            // An empty clip refills on its own when the reserve has bombs.
            if (currentammo <= 0 && ammo > 0)
            {
                reload();
            }
        }

        /// <summary>
        /// This does no checks; Update and setfire check the counts before they call it.
        /// </summary>
        public void reload()
        {
            Timing.RunCoroutine(setreload(reloadWaitTime).CancelWith(gameObject));
            AudioManager.Instance.PlaySFX(reloadSound, myTransform, 100);
        }

        /// <summary>
        /// With clip 0 of 1 and a reserve of 2, min(1, 2) = 1 loads one bomb and leaves one in
        /// reserve.
        /// </summary>
        private IEnumerator<float> setreload(float waitTime)
        {
            _isBusy = true;
            inventory.CanSwitch = false;
            if (playercontrol != null)
            {
                playercontrol.canclimb = false;
            }
            yield return Timing.WaitForSeconds(waitTime);

            int addition = Mathf.Min(clipSize - currentammo, ammo);
            currentammo += addition;
            ammo -= addition;
            inventory.CurrentAmmo = currentammo;
            inventory.UpdateCurrentWeaponAmmo(ammo);
            handbomb.gameObject.SetActive(currentammo > 0);

            _isBusy = false;
            inventory.CanSwitch = true;
            if (playercontrol != null)
            {
                playercontrol.canclimb = true;
            }
        }

        private void PlayClip(AnimationClip clip)
        {
            if (myanimation != null && clip != null)
            {
                myanimation.Play(clip.name);
            }
        }

        public void ThrowGrenade()
        {
            inventory.ThrowGrenade();
            Timing.RunCoroutine(setThrowGrenade().CancelWith(gameObject));
        }

        private IEnumerator<float> setThrowGrenade()
        {
            grenadethrower.gameObject.SetActive(true);
            grenadethrower.gameObject.SendMessage("throwstuff");
            yield return Timing.WaitForSeconds(0.5f);
            grenadethrower.gameObject.SetActive(false);
        }

        /// <summary>
        /// The elements are copied into this view's own list, so later changes to the sender's list
        /// do not reach it.
        /// </summary>
        public void OnSyncRemoteBombsListener(List<remotebomb> placedBombs)
        {
            detonators.Clear();
            detonators.AddRange(placedBombs);
        }

        /// <summary>
        /// Bombs still out go back to the pool without exploding; usageCount is kept.
        /// </summary>
        public void OnPlayerRespawned()
        {
            for (int i = 0; i < detonators.Count; i++)
            {
                if (detonators[i] != null)
                {
                    PoolManager.Pools["Bullet"].Despawn(detonators[i].transform);
                }
            }
            detonators.Clear();
            OnSyncRemoteBombs();
        }

        /// <summary>
        /// The count resets only under a limit, and then the placed bombs are cleared as on
        /// respawn.
        /// </summary>
        public void OnRoundLimitCompleted()
        {
            if (usageLimitApplied)
            {
                usageCount = 0;
            }
            OnPlayerRespawned();
        }

        private void OnSyncRemoteBombs()
        {
            if (syncRemoteBombs != null)
            {
                // The live list is passed, and the listener copies it.
                syncRemoteBombs(detonators);
            }
        }

        private void OnRemoterPlaced()
        {
            if (remoterPlaced != null)
            {
                remoterPlaced();
            }
        }

        private void OnUsableCountUsed()
        {
            if (usableCountUsed != null)
            {
                usableCountUsed();
            }
        }

        public void doNormal()
        {
            if (aimHelper)
            {
                aimHelper.MaroVaroAvyo(true);
            }
            onstart();
        }

        public void doRetract()
        {
            if (aimHelper)
            {
                aimHelper.MaroVaroAvyo(false);
            }
        }

        public void SetPlayerAuthorityStatus(bool isLocal)
        {
            HasAuthorityToUse = isLocal;
        }

        public void InitializePlayerAuthority()
        {
            HasAuthorityToUse = true;
        }

        /// <summary>
        /// Bombs are placed with weaponProperties.Damage, so this field alone does not change the
        /// bomb's damage.
        /// </summary>
        public void UpdateDamage(float damageReceived)
        {
            damage = damageReceived;
        }

        public void UpdateClipSize(int clipSizeReceived)
        {
            clipSize = clipSizeReceived;
        }

        public void UpdateAmmoCount(int currentAmmo, int totalAmmo)
        {
            currentammo = currentAmmo;
            ammo = totalAmmo;
        }

        /// <summary>
        /// Index 0 is the arms' legacy Animation; the last entry, the bomb model, goes in the hand.
        /// </summary>
        public void SetReferences(List<Component> references)
        {
            // At least one entry is needed; with a single entry, index 0 is both the animation
            // source and the model moved into the hand.
            myanimation = references[0] as Animation;
            Transform model = references[references.Count - 1].transform;
            // The model is parented under handbomb with local position, rotation and scale reset,
            // so the hand bomb's visibility controls it too.
            model.SetParent(handbomb, false);
            model.localPosition = Constants.vector3Zero;
            model.localRotation = Constants.quaternionIdentity;
            model.localScale = Constants.vector3One;
        }
    }
}
