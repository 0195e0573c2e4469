/*
 * Links a weapon's input, network and upgrade data to its behaviour script (IWeaponFunctions).
 * Input only sets flags on the registered script. Received fire, reload, grenade and animation
 * calls, together with damage, clip size, ammo and reference changes, are broadcast through public
 * delegates that the script subscribes to. InitializeWeapon wires the first IWeaponFunctions
 * component on the object and loads upgrade and ammo data. RegisterWeaponFunctions sets the input
 * target and, outside FPS mode, adds the fire, reload and grenade hooks. Ammo is held as a loaded
 * clip (_currentAmmo) and a reserve (_totalAmmo), and the clip is refilled from the reserve up to
 * ClipSize.
 */
using System.Collections;
using System.Collections.Generic;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    using UnityEngine;
    using torrelio.ui.mazemilitia;
    using System;

    /// <summary>
    /// Contains the properties of weapons that are common for every weapon in the game
    /// 1 - Responsible for calling functions on the weapon's functionality
    /// </summary>
    public class WeaponCommonProperties : MonoBehaviour
    {
        public delegate void AmmoCountUpdated(int currentAmmoCount, int totalAmmo);
        public delegate void WeaponEvents();
        public delegate void FireWithParamsEvent(Vector3 position, Quaternion rotation);
        public delegate void AnimationTrigger(string trigger);
        public delegate void PlayerAuthorityStatusUpdated(bool isLocalPlayer);
        public delegate void DamageUpdate(float damage);
        /// <summary>
        /// When the delegate is invoked without an argument, the count defaults to 1.
        /// </summary>
        public delegate void AmmoPurchased(int ammoCount = 1);
        
        /// <summary>
        /// LoadWeaponData overwrites this with the id from the upgrade data.
        /// </summary>
        public byte weaponId;
        /// <summary>
        /// Key for looking up upgrade data and the saved upgrade level, ammo count and kill count.
        /// InitializeWeapon also uses it as the GameObject name.
        /// </summary>
        public string weaponName;
        public int usageLimit = 2;
        public Transform laserDrawer;
        public bool isUnlockedInMission;

        /// <summary>
        /// When true, the clip size follows the selected upgrade level; when false, it always comes
        /// from the default parameters.
        /// </summary>
        public bool useClipSizeForUpgrade;
        /// <summary>
        /// When true and saved game data holds a count for this weapon name, LoadWeaponData takes
        /// the reserve from that count instead of the default ammo.
        /// </summary>
        public bool useTotalAmmoFromPermanentStorage;

        public bool usageLimitApplied;
        public Vector3 localPosition;
        public WeaponType weaponType;
        public List<CameraMode> supportedCameraModes = new List<CameraMode>()
        { CameraMode.FPS, CameraMode.ThirdPerson, CameraMode.TopView};

        public float reloadTime = 2.0f;
        [SerializeField]
        private float _damage;
        [SerializeField]
        private int _clipSize;

        /// <summary>
        /// -1 marks a count as not yet set; SetAmmoCount fills a count only while it still holds
        /// -1.
        /// </summary>
        private int _currentAmmo = -1;
        private int _totalAmmo = -1;
        /// <summary>
        /// Stays -1 until a valid upgrade index is loaded; out-of-range levels leave it unchanged.
        /// </summary>
        private int _upgradeLevel = -1;

        private bool _playerViewChanged;

        /// <summary>
        /// Input flags, doNormal and doRetract go to this script; while it is null those calls do
        /// nothing. InitializeWeapon does not set it.
        /// </summary>
        private IWeaponFunctions _weaponFunctions;
        private int _killsCount;

        /// <summary>
        /// Each On... method below invokes its delegate only when it has subscribers.
        /// </summary>
        public AmmoCountUpdated ammoCountUpdated;
        public WeaponEvents fire;
        public WeaponEvents reload;
        public WeaponEvents throwGrenade;
        public FireWithParamsEvent fireWithParams;
        public AnimationTrigger stateChangeTrigger;
        public PlayerAuthorityStatusUpdated playerAuthorityStatusUpdated;
        public DamageUpdate damageUpdate;
        public Action<int> clipSizeUpdated;
        public AmmoPurchased ammoPurchased;
        public Action<bool> weaponTriggeredIntoWall;
        public Action<List<Component>> setReferences;

        /// <summary>
        /// Records whether a wall trigger is overlapping, so entering and leaving are each reported
        /// once instead of on every physics step.
        /// </summary>
        private bool isWeaponIntoWall;

        public int CurrentAmmo
        {
            get
            {
                return _currentAmmo;
            }
            set
            {
                _currentAmmo = value;
            }
        }

        public int TotalAmmo
        {
            get
            {
                return _totalAmmo;
            }
            set
            {
                _totalAmmo = value;
            }
        }

        public float Damage
        {
            get
            {
                return _damage;
            }
            set
            {
                _damage = value;
            }
        }

        public int ClipSize
        {
            get
            {
                return _clipSize;
            }
            set
            {
                _clipSize = value;
            }
        }

        public int UpgradeLevel
        {
            get
            {
                return _upgradeLevel;
            }
            set
            {
                _upgradeLevel = value;
            }
        }

        public void OnAmmoPurchased(int count = 1)
        {
            if (ammoPurchased != null)
            {
                ammoPurchased(count);
            }
        }

        /// <summary>
        /// Reaches the script's UpdateAmmoCount once InitializeWeapon has hooked it up.
        /// </summary>
        public void OnAmmoCountUpdated(int currentAmmoCount, int totalAmmo)
        {
            if (ammoCountUpdated != null)
            {
                ammoCountUpdated(currentAmmoCount, totalAmmo);
            }
        }

        public void OnFire()
        {
            if (fire != null)
            {
                fire();
            }
        }

        public void OnReload()
        {
            if (reload != null)
            {
                reload();
            }
        }

        public void OnThrowGrenade()
        {
            if (throwGrenade != null)
            {
                throwGrenade();
            }
        }

        public void OnFireWithParams(Vector3 position, Quaternion rotation)
        {
            if (fireWithParams != null)
            {
                fireWithParams(position, rotation);
            }
        }
        
        public void OnAnimationTrigger(string trigger)
        {
            if (stateChangeTrigger != null)
            {
                stateChangeTrigger(trigger);
            }
        }

        public void OnPlayerAuthorityStatusUpdated(bool isLocalPlayer)
        {
            if (playerAuthorityStatusUpdated != null)
            {
                playerAuthorityStatusUpdated(isLocalPlayer);
            }
        }

        public void OnDamageUpdate(float damage)
        {
            if (damageUpdate != null)
            {
                damageUpdate(damage);
            }
        }

        public void OnClipSizeUpdated(int clipSize)
        {
            if (clipSizeUpdated != null)
            {
                clipSizeUpdated(clipSize);
            }
        }

        public void OnWeaponTriggeredIntoWall(bool triggered)
        {
            if (weaponTriggeredIntoWall != null)
            {
                weaponTriggeredIntoWall(triggered);
            }
        }

        public void OnSetReferences(List<Component> references)
        {
            if (setReferences != null)
            {
                setReferences(references);
            }
        }

        /// <summary>
        /// Input handlers only set a flag on the registered script; what happens next is up to the
        /// script.
        /// </summary>
        public void OnFireInputTriggered()
        {
            if (_weaponFunctions != null)
            {
                _weaponFunctions.FireInput = true;
            }
        }

        public void OnReloadInputTriggered()
        {
            if (_weaponFunctions != null)
            {
                _weaponFunctions.ReloadInput = true;
            }
        }

        public void OnThrowGrenadeInputTriggered()
        {
            if (_weaponFunctions != null)
            {
                _weaponFunctions.ThrowGrenadeInput = true;
            }
        }

        public void OnAimInputTriggered()
        {
            if (_weaponFunctions != null)
            {
                _weaponFunctions.AimInput = true;
            }
        }

        /// <summary>
        /// CallDoNormal and CallDoRetract do nothing until a script is registered.
        /// </summary>
        public void CallDoNormal()
        {
            if (_weaponFunctions != null)
            {
                _weaponFunctions.doNormal();
            }
        }

        public void CallDoRetract()
        {
            if (_weaponFunctions != null)
            {
                _weaponFunctions.doRetract();
            }
        }

        /// <summary>
        /// Always stores the script as the input target. In FPS mode it stops there, so received
        /// fire, reload and grenade calls do not reach the script. Otherwise it hooks the
        /// parameterless fire delegate plus reload and grenade.
        /// </summary>
        public void RegisterWeaponFunctions(IWeaponFunctions weaponFunctions, bool isFPS = false)
        {
            _weaponFunctions = weaponFunctions;

            if (isFPS)
            {
                return;
            }

            RegisterFireMethod(weaponFunctions, true);
            RegisterCommonMethods(weaponFunctions, true);
        }

        /// <summary>
        /// Same flow, but overload resolution picks the IWeaponFunctionsExtended version of
        /// RegisterFireMethod, so this script is hooked to fireWithParams and receives a position
        /// and rotation.
        /// </summary>
        public void RegisterWeaponFunctions(IWeaponFunctionsExtended weaponFunctions, bool isFPS = false)
        {
            _weaponFunctions = weaponFunctions;

            if (isFPS)
            {
                return;
            }

            RegisterFireMethod(weaponFunctions, true);
            RegisterCommonMethods(weaponFunctions, true);
        }

        /// <summary>
        /// Clears the input target and removes the ammo hook even in FPS mode. Outside FPS mode it
        /// also removes fire and the common hooks; in FPS mode the authority, damage, clip size and
        /// reference handlers added by InitializeWeapon stay attached.
        /// </summary>
        public void UnregisterWeaponFunctions(IWeaponFunctions weaponFunctions, bool isFPS = false)
        {
            _weaponFunctions = null;
            RegisterAmmoCountUpdate(weaponFunctions, false);

            if (isFPS)
            {
                return;
            }

            RegisterFireMethod(weaponFunctions, false);
            RegisterCommonMethods(weaponFunctions, false);
        }

        /// <summary>
        /// Same as the overload above, except the fire hook removed is the one on fireWithParams.
        /// </summary>
        public void UnregisterWeaponFunctions(IWeaponFunctionsExtended weaponFunctions, bool isFPS = false)
        {
            _weaponFunctions = null;
            RegisterAmmoCountUpdate(weaponFunctions, false);

            if (isFPS)
            {
                return;
            }

            RegisterFireMethod(weaponFunctions, false);
            RegisterCommonMethods(weaponFunctions, false);
        }

        /// <summary>
        /// Fills each count only if it still holds -1, so a value already loaded is never
        /// overwritten. For example, clip 5 with reserve -1 keeps 5 and takes the new reserve.
        /// </summary>
        public void SetAmmoCount(int currentAmmoCount, int totalAmmoCount)
        {
            if (_currentAmmo.Equals(-1))
            {
                _currentAmmo = currentAmmoCount;
            }

            if (_totalAmmo.Equals(-1))
            {
                _totalAmmo = totalAmmoCount;
            }
        }

        /// <summary>
        /// Replaces both counts as given, with no clip refill and no broadcast.
        /// </summary>
        public void UpdateAmmoCount(int currentAmmoCount, int totalAmmoCount)
        {
            _totalAmmo = totalAmmoCount;
            _currentAmmo = currentAmmoCount;
        }

        /// <summary>
        /// Treats the incoming clip as returned to the reserve, refills it and broadcasts. Example:
        /// clip 7, reserve 20, ClipSize 10 becomes reserve 27, then clip 10 and reserve 17.
        /// </summary>
        public void UpdateAmmoCountFromRemote(int currentAmmoCount, int totalAmmoCount)
        {
            _totalAmmo = totalAmmoCount;
            _currentAmmo = currentAmmoCount;
          
            SetAmmoCountCorrectlyFromSecondTime();
            OnAmmoCountUpdated(_currentAmmo, _totalAmmo);

        }

        /// <summary>
        /// UpdateCurrentAmmoCount and UpdateTotalAmmoCount each set one count directly, with no
        /// broadcast.
        /// </summary>
        public void UpdateCurrentAmmoCount(int currentAmmoCount)
        {
            _currentAmmo = currentAmmoCount;
        }

        public void UpdateTotalAmmoCount(int totalAmmoCount)
        {
            _totalAmmo = totalAmmoCount;
        }

        /// <summary>
        /// Each ...Received method passes a call that arrived for this weapon on to its delegate;
        /// whether the script gets it depends on which hooks registration added.
        /// </summary>
        public void FireReceived()
        {
            OnFire();
        }

        /// <summary>
        /// Reaches only scripts registered through the IWeaponFunctionsExtended overload.
        /// </summary>
        public void FireReceived(Vector3 position, Quaternion rotation)
        {
            OnFireWithParams(position, rotation);
        }

        public void ReloadReceived()
        {
            OnReload();
        }

        public void ThrowgrenadeReceived()
        {
            OnThrowGrenade();
        }

        public void StateChangeTriggerReceived(string trigger)
        {
            OnAnimationTrigger(trigger);
        }

        /// <summary>
        /// A negative level, which is the default, selects the default parameters.
        /// </summary>
        public void LoadWeaponUpgradeData(int upgradeLevel = -1)
        {
            WeaponUpgradeData wud = WeaponUpgradeDataHolder.Instance.GetWeaponUpgradeDataOf(weaponName);

            LoadWeaponUpgradeParams(wud, upgradeLevel);

        }

        /// <summary>
        /// Does nothing when wud is null.
        /// </summary>
        public void LoadWeaponUpgradeParams(WeaponUpgradeData wud, int upgradeLevel = -1)
        {
            if (wud != null)
            {
                WeaponUpgradeParameters data;

                // Falls back to defaults for a negative level, an empty list, or a level past the
                // end. With 3 entries, level 3 gives the defaults and level 2 gives the last
                // entry.
                if (upgradeLevel < 0 || wud.weaponUpgradeParameters.Count == 0 || wud.weaponUpgradeParameters.Count-1 < upgradeLevel)
                {
                    data = wud.defaultParameters;
                }
                else
                {
                    // Reads the entry from the holder's data for weaponName rather than from wud.
                    // UpgradeLevel is set only on this branch, so a fallback keeps the level
                    // stored before.
                    data = WeaponUpgradeDataHolder.Instance.GetWeaponUpgradeDataOf(weaponName).weaponUpgradeParameters[upgradeLevel];
                    UpgradeLevel = upgradeLevel;
                }

                UpdateWeaponUpgradeData(data);
                
                // Without upgrade-driven clip sizes, the clip size comes from the defaults
                // whatever the level.
                if (!useClipSizeForUpgrade)
                {
                    UpdateClipSize(wud.defaultParameters.clipsize);
                }
                
            }
        }

        /// <summary>
        /// Damage always follows the selected parameters; clip size follows them only when
        /// useClipSizeForUpgrade is set. Each update is broadcast through damageUpdate or
        /// clipSizeUpdated.
        /// </summary>
        private void UpdateWeaponUpgradeData(WeaponUpgradeParameters wup)
        {
            UpdateDamage(wup.damage);

            if (useClipSizeForUpgrade)
            {
                UpdateClipSize(wup.clipsize);
            }
        }

        /// <summary>
        /// Sets the id, applies the saved upgrade level if one exists for this name, takes the
        /// reserve from saved ammo or from the default ammo, then fills the clip from that reserve
        /// and broadcasts both counts. Whatever the clip held before is overwritten, not returned
        /// to the reserve.
        /// </summary>
        public void LoadWeaponData()
        {
            WeaponUpgradeData wud = WeaponUpgradeDataHolder.Instance.GetWeaponUpgradeDataOf(weaponName);

            weaponId = wud.weaponId;

            if (torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.upgradeLevel.Contains(weaponName))
            {
                LoadWeaponUpgradeParams(wud, torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.upgradeLevel[weaponName]);
            }
            else
            {
                LoadWeaponUpgradeParams(wud);
            }
            
            // Set when the saved ammo count was used, so the default ammo is applied only
            // otherwise.
            bool isUpgradeDone = false;

            if (useTotalAmmoFromPermanentStorage && torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.ammoCount.Contains(weaponName))
            {
                _totalAmmo = torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.ammoCount[weaponName];
                isUpgradeDone = true;
            }

            if (!isUpgradeDone)
            {
                _totalAmmo = wud.ammoParameters.defaultAmmo;
            }
            
            // Example: reserve 45 with ClipSize 30 gives clip 30 and reserve 15; reserve 20 gives
            // clip 20 and reserve 0.
            SetAmmoCountCorrectly();
            OnAmmoCountUpdated(_currentAmmo, _totalAmmo);
        }

        /// <summary>
        /// Returns the default damage from the upgrade data, ignoring the current level and Damage.
        /// </summary>
        public float GetDefaultDamage()
        {
            WeaponUpgradeData wud = WeaponUpgradeDataHolder.Instance.GetWeaponUpgradeDataOf(weaponName);
            return wud.defaultParameters.damage;
        }

        /// <summary>
        /// Adds one kill to the saved count for this weapon name.
        /// </summary>
        public void UpdateKillCounter()
        {
            torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.AddKillCount(weaponName, 1);
        }

        /// <summary>
        /// Renames the object and enables the first child line renderer, inactive ones included, as
        /// the laser. It then wires the first IWeaponFunctions component to the authority, damage,
        /// clip size, reference and ammo broadcasts and loads the data. It does not set the input
        /// target; RegisterWeaponFunctions does that.
        /// </summary>
        public void InitializeWeapon()
        {
            name = weaponName;

            var lineRenderer = GetComponentInChildren<LineRenderer>(true);
            laserDrawer = lineRenderer ? lineRenderer.transform : null;

            if (laserDrawer != null)
            {
                laserDrawer.gameObject.SetActive(true);
            }

            // Only the first match is wired; any further IWeaponFunctions components get none of
            // these hooks.
            IList<IWeaponFunctions> weaponFunctions = InterfaceHelper.GetInterfaceComponents<IWeaponFunctions>(this, false);

            if (weaponFunctions != null && weaponFunctions.Count > 0)
            {
                weaponFunctions[0].InitializePlayerAuthority();
                // Delegates keep duplicates, so each call to InitializeWeapon adds one more copy
                // of each of these handlers.
                playerAuthorityStatusUpdated += weaponFunctions[0].SetPlayerAuthorityStatus;
                damageUpdate += weaponFunctions[0].UpdateDamage;
                clipSizeUpdated += weaponFunctions[0].UpdateClipSize;
                setReferences += weaponFunctions[0].SetReferences;
                RegisterAmmoCountUpdate(weaponFunctions[0], true);
            }

            // Runs after the hooks, so the damage, clip size and ammo broadcasts from loading
            // already reach the script.
            LoadWeaponData();
        }

        public void SetPlayerAuthorityStatus(bool isLocalPlayer)
        {
            OnPlayerAuthorityStatusUpdated(isLocalPlayer);
        }

        /// <summary>
        /// Returns false while no script is registered, otherwise the script's own authority flag.
        /// </summary>
        public bool GetPlayerAuthorityStatus()
        {
            if (_weaponFunctions != null)
            {
                return _weaponFunctions.HasAuthorityToUse;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Stores the value and then broadcasts it; the property setter alone sends nothing.
        /// </summary>
        public void UpdateDamage(float damage)
        {
            Damage = damage;
            OnDamageUpdate(_damage);
        }

        /// <summary>
        /// Same pattern for clip size. The new size only limits the next refill; a clip that is
        /// already loaded is not trimmed.
        /// </summary>
        public void UpdateClipSize(int clipSizeReceived)
        {
            ClipSize = clipSizeReceived;
            OnClipSizeUpdated(ClipSize);
        }

        /// <summary>
        /// Example: clip 4, reserve 10, ClipSize 12, buying 5 gives reserve 15, then 19 once the
        /// clip is returned, then clip 12 and reserve 7.
        /// </summary>
        public void AddPurchasedAmmunition(int count)
        {
            _totalAmmo += count;
            SetAmmoCountCorrectlyFromSecondTime();
            OnAmmoCountUpdated(_currentAmmo, _totalAmmo);
        }

        /// <summary>
        /// Sets both counts to zero and broadcasts them.
        /// </summary>
        public void ThisWeaponPickedUpByOther()
        {
            _totalAmmo = 0;
            _currentAmmo = 0;
            OnAmmoCountUpdated(_currentAmmo, _totalAmmo);
        }

        /// <summary>
        /// Zero in both counts is treated as a fresh weapon and reloads the starting ammo from
        /// data. Otherwise the carried counts are pooled and refilled: clip 0 and reserve 8 with
        /// ClipSize 6 gives clip 6 and reserve 2.
        /// </summary>
        public void YouPickedUpThisWeapon(int currentAmmo, int totalAmmo)
        {
            if (currentAmmo == 0 && totalAmmo == 0)
            {
                LoadWeaponData();
            }
            else
            {
                _totalAmmo = totalAmmo;
                _currentAmmo = currentAmmo;
                SetAmmoCountCorrectlyFromSecondTime();
                OnAmmoCountUpdated(_currentAmmo, _totalAmmo);
            }
        }

        public void SetReferencesInWeapon(List<Component> references)
        {
            OnSetReferences(references);
        }

        /// <summary>
        /// Returns a positive clip to the reserve before refilling, so those rounds are kept; a
        /// zero or negative clip adds nothing.
        /// </summary>
        private void SetAmmoCountCorrectlyFromSecondTime()
        {
            if (_currentAmmo > 0)
            {
                _totalAmmo += _currentAmmo;
            }
            SetAmmoCountCorrectly();
        }

        /// <summary>
        /// Moves up to ClipSize rounds from the reserve into the clip, overwriting the old clip
        /// value; a negative reserve sets both to zero. With ClipSize 0, a reserve of 5 gives clip
        /// 0 and leaves reserve 5.
        /// </summary>
        private void SetAmmoCountCorrectly()
        {
            if (_totalAmmo > ClipSize)
            {
                _currentAmmo = ClipSize;
                _totalAmmo = _totalAmmo - ClipSize;
            }
            else if (_totalAmmo >= 0)
            {
                _currentAmmo = _totalAmmo;
                _totalAmmo = 0;
            }
            else
            {
                _currentAmmo = 0;
                _totalAmmo = 0;
            }
        }

        /// <summary>
        /// Removal only takes off UpdateAmmoCount bound to this same script instance.
        /// </summary>
        private void RegisterAmmoCountUpdate(IWeaponFunctions weaponFunctions, bool register)
        {
            if (register)
            {
                ammoCountUpdated += weaponFunctions.UpdateAmmoCount;
            }
            else
            {
                if (ammoCountUpdated != null)
                {
                    ammoCountUpdated -= weaponFunctions.UpdateAmmoCount;
                }
            }
        }

        /// <summary>
        /// Registration adds only reload and grenade, but removal also takes off the authority,
        /// damage, clip size and reference handlers that InitializeWeapon added.
        /// </summary>
        private void RegisterCommonMethods(IWeaponFunctions weaponFunctions, bool register)
        {
            if (register)
            {
                reload += weaponFunctions.reload;
                throwGrenade += weaponFunctions.ThrowGrenade;
            }
            else
            {
                if (reload != null)
                {
                    reload -= weaponFunctions.reload;
                }

                if (throwGrenade != null)
                {
                    throwGrenade -= weaponFunctions.ThrowGrenade;
                }

                if (playerAuthorityStatusUpdated != null)
                {
                    playerAuthorityStatusUpdated -= weaponFunctions.SetPlayerAuthorityStatus;
                }

                if (damageUpdate != null)
                {
                    damageUpdate -= weaponFunctions.UpdateDamage;
                }

                if (clipSizeUpdated != null)
                {
                    clipSizeUpdated -= weaponFunctions.UpdateClipSize;
                }

                if (setReferences != null)
                {
                    setReferences -= weaponFunctions.SetReferences;
                }
            }
        }

        /// <summary>
        /// Picked by overload resolution for IWeaponFunctionsExtended arguments; hooks
        /// fireWithParams instead of fire.
        /// </summary>
        private void RegisterFireMethod(IWeaponFunctionsExtended weaponFunctions, bool register)
        {
            if (register)
            {
                fireWithParams += weaponFunctions.fire;
            }
            else
            {
                if (fireWithParams != null)
                {
                    fireWithParams -= weaponFunctions.fire;
                }
            }
        }

        private void RegisterFireMethod(IWeaponFunctions weaponFunctions, bool register)
        {
            if (register)
            {
                fire += weaponFunctions.fire;
            }
            else
            {
                if (fire != null)
                {
                    fire -= weaponFunctions.fire;
                }
            }
        }

        private void UpdateAmmoCountInWeaponScripts()
        {
            OnAmmoCountUpdated(_currentAmmo, _totalAmmo);
        }
        
        /// <summary>
        /// Each time the component is enabled, the stored counts are broadcast again; before any
        /// data has loaded they are the -1 markers.
        /// </summary>
        void OnEnable()
        {
            UpdateAmmoCountInWeaponScripts();
        }

        void OnTriggerStay(Collider other)
        {
            // OnTriggerStay repeats on every physics step while overlapping; the flag keeps the
            // report to one.
            if (!isWeaponIntoWall && other.CompareTag("Wall"))
            {
                OnWeaponTriggeredIntoWall(true);
                isWeaponIntoWall = true;
            }
        }

        void OnTriggerExit(Collider other)
        {
            // Leaving any wall reports false. If another wall still overlaps, the next
            // OnTriggerStay reports true again.
            if (isWeaponIntoWall && other.CompareTag("Wall"))
            {
                OnWeaponTriggeredIntoWall(false);
                isWeaponIntoWall = false;
            }
        }
    }
}
