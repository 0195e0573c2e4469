/*
 * Manages one player's weapons. For the local player it keeps a first-person instance of each
 * weapon, and for every player it keeps a third-person instance, each found by weapon name. It
 * also keeps a byte id to name map and an ordered id list whose positions match the weaponselector
 * slots. Local actions (switch, fire, reload, grenade, ammo, pickup) go out through Mediator. The
 * matching received handlers return early for the local player and replay the event on
 * currentWeapon for remote copies. Awake must run first, then Start builds the lists, and the
 * death, spawn and restart handlers move weapon authority and pending weapon requests between
 * lives.
 */
using System;
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class WeaponManager : MonoBehaviour, IWeaponManagerParticipant, IPlayerParticipant
    {

        /// <summary>
        /// Signature of eventAutomaticFire, which TriggerWeaponFire raises through
        /// OnAutomaticFireEvent.
        /// </summary>
        public delegate void EventAutomaticFire();
        /// <summary>
        /// Signature of initializeWeaponProperties, raised once InitializeGunList has filled the
        /// dictionaries.
        /// </summary>
        public delegate void InitializeWeaponProperties();

        /// <summary>
        /// Cached in Awake, and used as the position for the weapon-change sound in ChangeWeapon.
        /// </summary>
        public Transform myTransform;

        /// <summary>
        /// The active instance, either first-person or third-person, so its name can disagree with
        /// currentWeaponName, for example after ResolveNextWeaponConflicts.
        /// </summary>
        public WeaponCommonProperties currentWeapon;

        /// <summary>
        /// First-person instances keyed by weaponName; filled only for the local player and cleared
        /// by NotLocalPlayer, so most lookups test ContainsKey first.
        /// </summary>
        public Dictionary<string, WeaponCommonProperties> weapons = new Dictionary<string, WeaponCommonProperties>();
        /// <summary>
        /// Third-person instances for every player; many methods index it without a check, so any
        /// requested weapon name must be present here.
        /// </summary>
        public Dictionary<string, WeaponCommonProperties> weaponsThirdPerson = new Dictionary<string, WeaponCommonProperties>();
        /// <summary>
        /// Maps the weaponId sent over the network back to the weaponName used as dictionary key.
        /// </summary>
        public Dictionary<byte, string> weaponIdMapping = new Dictionary<byte, string>();
        /// <summary>
        /// Ids in the order of weaponselector.thirdPersonWeapons, so IndexOf(id) gives the selector
        /// slot; for example ids [3, 7, 1] make id 7 slot 1, and an unknown id gives -1.
        /// </summary>
        List<byte> weaponIndexes = new List<byte>();
        /// <summary>
        /// Name of the selected weapon; set directly by SetCurrentWeaponName and
        /// ResolveNextWeaponConflicts without changing currentWeapon.
        /// </summary>
        public string currentWeaponName = string.Empty;

        public LaserBeam laserBeam;
        public PlayerManager playerManager;
        public weaponselector weaponselector;

        /// <summary>
        /// Seconds WeaponChangeInStartCoroutine waits before its startup broadcast.
        /// </summary>
        public float timeToWaitBeforeWeaponInit = 2;

        /// <summary>
        /// Set by TakeTrialOfWeapon; if true when the startup wait ends, the coroutine skips its
        /// weapon-change broadcast.
        /// </summary>
        bool _isTakingTrial = false;

        protected float nextFireTime;

        public EventAutomaticFire eventAutomaticFire;

        public InitializeWeaponProperties initializeWeaponProperties;

        public ICommand cameraModeResolverCommand;

        /// <summary>
        /// Gates OnWeaponRequested: while false, requests are parked in _deathTimePurchasedWeapon
        /// instead of reaching weaponselector.
        /// </summary>
        bool _isAlive = true;

        [SerializeField]
        List<WeaponCommonProperties> weaponList = new List<WeaponCommonProperties>();

        /// <summary>
        /// Three states: string.Empty means no pending weapon and requests while dead are dropped,
        /// null means the next request while dead is stored, and a name means that weapon is handed
        /// out on the next spawn.
        /// </summary>
        string _deathTimePurchasedWeapon = string.Empty;

        public void OnAutomaticFireEvent()
        {
            if (eventAutomaticFire != null)
            {
                eventAutomaticFire();
            }
        }

        public void OnInitializedWeaponProperties()
        {
            if (initializeWeaponProperties != null)
            {
                initializeWeaponProperties();
            }
        }

        /// <summary>
        /// Raised with the uniqueId received through ReceiveYouPickedUpWeaponOf.
        /// </summary>
        public Action<int> onYouPickedUpWeaponOf;

        private void OnYouPickedUpWeaponOf(int uniqueId)
        {
            if (onYouPickedUpWeaponOf != null)
            {
                onYouPickedUpWeaponOf(uniqueId);
            }
        }

        /// <summary>
        /// Raised at the end of ChangeWeapon, after currentWeapon and currentWeaponName hold the
        /// new weapon.
        /// </summary>
        public Action weaponChanged;

        private void OnWeaponChanged()
        {
            if (weaponChanged != null)
            {
                weaponChanged();
            }
        }

        #region IPlayerParticipant implementation

        /// <summary>
        /// Runs only for the local player; currentWeaponName must be a key of weapons and
        /// currentWeapon non-null here, or the lookups below throw.
        /// </summary>
        public void OnPlayerDied()
        {
            if (IsLocalPlayer())
            {
                // Id comes from the first-person entry, while the counts come from currentWeapon,
                // which may be the third-person instance.
                SendWeaponAmmoCount(weapons[currentWeaponName].weaponId, currentWeapon.CurrentAmmo, currentWeapon.TotalAmmo);
                WeaponSetManager.Instance.OnLocalPlayerDied();
                ResetWeaponLocks();
                DebugHelper.Log("Disabling lase Beam Line for on player Died : " + name, GetType().Name);
                // The laser is switched off one second later rather than at once.
                Timing.RunCoroutine(DisableLaser());
                // Sets authority to false in every weapon until a spawn, restart or freeze-time
                // handler sets it back.
                SetPlayerAuthorityStatusInWeapons(false);
                _isAlive = false;
            }
        }

        /// <summary>
        /// MEC coroutine: one second after death it turns off both the laser line and its raycast.
        /// </summary>
        IEnumerator<float> DisableLaser()
        {
            yield return Timing.WaitForSeconds(1f);

            SwitchOnLaser(false);

        }

        /// <summary>
        /// Runs LoadWeaponData before the primary gun is requested, so the weapon is selected with
        /// reloaded data.
        /// </summary>
        public void OnGameRestart()
        {
            if (IsLocalPlayer())
            {
                SetPlayerAuthorityStatusInWeapons(true);
                LoadWeaponData();
                // Reads _isRoundLimitReached before the flag is cleared below, so the restart
                // knows whether the round limit ended the last round.
                WeaponSetManager.Instance.OnGameRestart(_isRoundLimitReached);
                _isAlive = true;
                OnWeaponRequested(WeaponSetManager.Instance.PrimaryGun);
            }
            // Cleared for every player, local or not.
            _isRoundLimitReached = false;
        }

        public void OnInGameWeaponPurchased()
        {
            if (IsLocalPlayer())
            {
                //The bought gun's request comes next and waits for the respawn
                if (!_isAlive)
                {
                    // Opens the slot so the following OnWeaponRequested while dead stores the
                    // bought weapon's name.
                    _deathTimePurchasedWeapon = null;
                }
            }
        }

        public void OnPlayerSpawned()
        {
            if (IsLocalPlayer())
            {
                // Runs on each local spawn: restores authority, reloads weapon data, marks alive,
                // then requests the primary gun.
                SetPlayerAuthorityStatusInWeapons(true);
                LoadWeaponData();
                _isAlive = true;
                OnWeaponRequested(WeaponSetManager.Instance.PrimaryGun);
                // Comes after the primary request and after _isAlive is true, so a weapon bought
                // while dead is requested last and goes straight to weaponselector.
                GiveDeathTimePurchasedWeapon();
                DebugHelper.Log("Enabling lase Beam Line for on Game Restart : " + name, GetType().Name);
            }
            // For every player, re-activates both instances of the current weapon.
            if (currentWeapon != null)
            {
                if (weapons.ContainsKey(currentWeapon.weaponName))
                {
                    weapons[currentWeapon.weaponName].gameObject.SetActive(true);
                }
                if (weaponsThirdPerson.ContainsKey(currentWeapon.weaponName))
                {
                    weaponsThirdPerson[currentWeapon.weaponName].gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Points currentWeapon at the first-person or third-person copy of the same weapon; if
        /// that copy is missing it stays unchanged.
        /// </summary>
        public void OnPlayerViewChanged(bool isFPSViewActive)
        {
            if (isFPSViewActive)
            {
                if (weapons.ContainsKey(currentWeaponName))
                {
                    currentWeapon = weapons[currentWeaponName];
                }
            }
            else
            {
                if (weaponsThirdPerson.ContainsKey(currentWeaponName))
                {
                    currentWeapon = weaponsThirdPerson[currentWeaponName];
                }
            }
        }

        /// <summary>
        /// Set by OnRoundLimitReached and used and reset by OnGameRestart.
        /// </summary>
        bool _isRoundLimitReached = false;
        public void OnRoundLimitReached()
        {
            if (IsLocalPlayer())
            {
            }
            _isRoundLimitReached = true;
        }
        
        public void OnFreezeTimePassed()
        {
            if (IsLocalPlayer())
            {
                // Passes GivePlayerAuthorityStatusInWeapons and 1f to InvokeActionCancelEnabled,
                // so authority comes back after freeze time.
                this.InvokeActionCancelEnabled(() => GivePlayerAuthorityStatusInWeapons(), 1f);
            }
        }

        #endregion

        #region IWeaponManagerParctipant implementation


        #region IWeaponEventListenerParticipant implementation

        //The mediator which should be assigned as soon as this object is created
        public WeaponManagerMediator Mediator { get; set; }

        #endregion

        [SerializeField]
        private bool _isAi = false;

        public bool IsAI
        {
            get { return _isAi; }
            set { _isAi = value; }
        }

        public bool IsLocalPlayer()
        {
            //Does return true if is local player
            return Mediator.IsLocalPlayer();
        }

        /// <summary>
        /// Applies a remote player's switch; ignored before InitializeGunList has filled
        /// weaponIndexes.
        /// </summary>
        public void OnWeaponChangedListener(byte weaponId, byte upgradeLevel)
        {
            //Check if it's not our own event and does get processed
            if (IsLocalPlayer())
            {
                return;
            }

            if (weaponIndexes.Count > 0)
            {
                // Upgrade data goes into the third-person instance before the switch, so the
                // selected weapon shows the sender's upgrade level.
                LoadUpgradeLevelData(weaponId, upgradeLevel);

                // The slot is the id's position in weaponIndexes; an unknown id gives -1.
                weaponselector.SwitchWeaponReceived(weaponIndexes.IndexOf(weaponId));
                playerManager.ShowPlayer();
            }
        }

        public void OnWeaponFire()
        {
            //Check if it's not our own event and does get processed
            if (IsLocalPlayer())
            {
                return;
            }

            if (currentWeapon != null)
            {
                // Replays a remote shot on whichever instance is current; nothing happens if no
                // weapon is selected yet.
                currentWeapon.FireReceived();
            }

        }

        public void OnWeaponReload()
        {
            DebugHelper.Log("Reload Received in : " + gameObject.name, GetType().Name);
            //Check if it's not our own event and does get processed
            if (IsLocalPlayer())
            {
                return;
            }

            if (currentWeapon != null)
            {
                currentWeapon.ReloadReceived();
            }
            
        }

        public void OnThrowGrenade()
        {
            //Check if it's not our own event and does get processed
            if (IsLocalPlayer())
            {
                return;
            }

            if (currentWeapon != null)
            {
                currentWeapon.ThrowgrenadeReceived();
            }

        }

        //Send an event to everyone with the information for (weapon-switch) that this player has changed his/her weapon.
        public void SendWeaponChangedEvent(byte weaponId, byte upgradeLevel)
        {
            Mediator.SendWeaponChangedEvent(weaponId, upgradeLevel);

        }

        public void SendWeaponFireEvent()
        {
            Mediator.SendWeaponFireEvent();

        }

        public void SendWeaponReloadEvent()
        {
            Mediator.SendWeaponReloadEvent();

        }

        public void SendThrowGrenadeEvent()
        {
            Mediator.SendThrowGrenadeEvent();

        }

        /// <summary>
        /// Unknown ids are ignored; known ids update both instances that exist.
        /// </summary>
        public void ReceiveWeaponAmmoCount(byte weaponId, int currentAmmo, int totalAmmo)
        {
            if (weaponIdMapping.ContainsKey(weaponId))
            {
                if (weapons.ContainsKey(weaponIdMapping[weaponId]))
                {
                    weapons[weaponIdMapping[weaponId]].UpdateAmmoCountFromRemote(currentAmmo, totalAmmo);
                }
                if (weaponsThirdPerson.ContainsKey(weaponIdMapping[weaponId]))
                {
                    weaponsThirdPerson[weaponIdMapping[weaponId]].UpdateAmmoCountFromRemote(currentAmmo, totalAmmo);
                }
            }
        }

        public void SendWeaponAmmoCount(byte weaponId, int currentAmmo, int totalAmmo)
        {
            Mediator.SendWeaponAmmoCount(weaponId, currentAmmo, totalAmmo);
        }

        public bool IsServer()
        {
            return Mediator.IsServer();
        }

        public void SendYouPickedUpWeaponOf(int uniqueId)
        {
            Mediator.SendYouPickedUpWeaponOf(uniqueId);
        }

        public void ReceiveYouPickedUpWeaponOf(int uniqueId)
        {
            OnYouPickedUpWeaponOf(uniqueId);
        }

        public void SwitchOnLaser(bool on)
        {
            EnableLaserBeamLine(on);
            EnableLaserBeamRaycast(on);
        }

        public void LoadUpgradeLevelData(byte weaponId, byte upgradeLevel)
        {
            if (weaponIdMapping.ContainsKey(weaponId))
            {
                if (weaponsThirdPerson.ContainsKey(weaponIdMapping[weaponId]))
                {
                    weaponsThirdPerson[weaponIdMapping[weaponId]].LoadWeaponUpgradeData(upgradeLevel);
                }
            }
        }

        /// <summary>
        /// Falls back to 40 when no upgrade data exists for the id; otherwise returns that data's
        /// deathImpactForce.
        /// </summary>
        public int GetDeathImpactForceOf(byte weaponId)
        {
            int forceVal = 40;
            torrelio.ui.mazemilitia.WeaponUpgradeData upgradeData = torrelio.ui.mazemilitia.WeaponUpgradeDataHolder.Instance.GetWeaponUpgradeDataOf(weaponId);
            if (upgradeData != null)
            {
                forceVal = upgradeData.deathImpactForce;
            }

            return forceVal;
        }


        #endregion
        /// <summary>
        /// Starts the delayed startup broadcast of the current weapon.
        /// </summary>
        public void Initialization()
        {
            Timing.RunCoroutine(WeaponChangeInStartCoroutine());
        }

        public bool IsGunUnlockedInMission(string weaponName)
        {
            return WeaponSetManager.Instance.IsGunUnlocked(weaponName);
        }

        /// <summary>
        /// weaponName must be a key of weaponsThirdPerson when alive; the slot is that weapon's id
        /// position in weaponIndexes.
        /// </summary>
        public void OnWeaponRequested(string weaponName)
        {
            if (_isAlive)
            {
                weaponselector.WeaponRequested(weaponIndexes.IndexOf(weaponsThirdPerson[weaponName].weaponId));
            }
            else if (_deathTimePurchasedWeapon == null)
            {
                _deathTimePurchasedWeapon = weaponName;
            }
        }

        public void TakeTrialOfWeapon(string weaponName)
        {
            // Set before the request so a trial started during the startup wait suppresses the
            // coroutine's broadcast.
            _isTakingTrial = true;
            OnWeaponRequested(weaponName);
        }

        public void EnableLaserBeamLine(bool isEnable)
        {
            if (laserBeam != null)
            {
                laserBeam.EnableLaser(isEnable);
            }
        }

        public void EnableLaserBeamRaycast(bool isEnable)
        {
            // Unity's overloaded bool check treats the component destroyed in NotLocalPlayer as
            // absent; enabled is written only when it differs.
            if (laserBeam && laserBeam.enabled != isEnable)
                laserBeam.enabled = isEnable;
        }

        public void SetLaserWidth(float startWidth, float endWidth)
        {
            // Has no null check, so laserBeam must still exist.
            laserBeam.SetSizeOfLine(startWidth, endWidth);
        }

        public void SendCurrentWeaponName()
        {
            // Broadcasts the current weapon's id and upgrade level; currentWeaponName must be a
            // key of weaponsThirdPerson.
            SendWeaponChangedEvent(weaponsThirdPerson[currentWeaponName].weaponId, (byte)weaponsThirdPerson[currentWeaponName].UpgradeLevel);
        }

        public void SendSwitchToWeaponOfName(string weaponName)
        {
            // Only announces the switch, without changing weapons locally, and only for a known,
            // different weapon while the player is alive.
            if (weaponsThirdPerson.ContainsKey(weaponName) && weaponsThirdPerson[weaponName] != null && currentWeaponName != weaponName && playerManager.IsAlive())
            {
                SendWeaponChangedEvent(weaponsThirdPerson[weaponName].weaponId, (byte)weaponsThirdPerson[weaponName].UpgradeLevel);
            }
        }

        public void SwitchToWeaponOfName(string weaponName, bool isPurchasedInMission = false)
        {
            // Same checks as SendSwitchToWeaponOfName; the event is sent before the local
            // ChangeWeapon.
            if (weaponsThirdPerson.ContainsKey(weaponName) && weaponsThirdPerson[weaponName] != null && currentWeaponName != weaponName && playerManager.IsAlive())
            {
                SendWeaponChangedEvent(weaponsThirdPerson[weaponName].weaponId, (byte)weaponsThirdPerson[weaponName].UpgradeLevel);
                ChangeWeapon(weaponName);
            }
        }

        public void TriggerWeaponFire()
        {
            OnAutomaticFireEvent();
        }

        public void ThrowGrenade()
        {
            SendThrowGrenadeEvent();
        }

        public void FireWeapon()
        {
            DebugHelper.Log("Fire Event Sent from : " + gameObject.name, GetType().Name);

            // The local fire effect in playerManager runs only when the player has a UI manager;
            // the network event is sent in either case.
            if (IsLocalPlayer() && playerManager.playerUiManager != null)
            {
                playerManager.FireEvent();
            }

            SendWeaponFireEvent();
        }

        public void FireWeapon(Vector3 position, Quaternion rotation)
        {
            // Applies a shot with explicit position and rotation to currentWeapon, which must not
            // be null.
            currentWeapon.FireReceived(position, rotation);
        }

        public void ReloadWeapon()
        {
            DebugHelper.Log("Reload Event Sent from : " + gameObject.name, GetType().Name);

            // The reload bar uses the first-person reloadTime and is skipped for zero or negative
            // times.
            if (IsLocalPlayer() && currentWeapon != null && weapons[currentWeapon.weaponName].reloadTime > 0 && playerManager.playerUiManager != null)
            {
                playerManager.playerUiManager.StartReloading(weapons[currentWeapon.weaponName].reloadTime);
            }
            SendWeaponReloadEvent();
        }

        public void TriggerStateChange(string trigger)
        {
            if (currentWeapon != null)
            {
                currentWeapon.StateChangeTriggerReceived(trigger);
            }
        }

        public void ResetWeaponLocks()
        {
            // Both dictionaries are merged so each first-person and third-person instance gets its
            // unlock flag refreshed from WeaponSetManager.
            List<WeaponCommonProperties> copy = new List<WeaponCommonProperties>();
            copy.AddRange(new List<WeaponCommonProperties>(weapons.Values));
            copy.AddRange(new List<WeaponCommonProperties>(weaponsThirdPerson.Values));
            for (int i = 0; i < copy.Count; i++)
            {
                copy[i].isUnlockedInMission = WeaponSetManager.Instance.IsGunUnlocked(copy[i].weaponName);
            }
        }


        /// <summary>
        /// Re-announces the current weapon, re-runs the local change actions, and after 1f
        /// re-activates both instances through DoNormalForCurrentWeapon.
        /// </summary>
        public void TryingToChangeSameWeapon()
        {
            SendSwitchToWeaponOfName(currentWeapon.weaponName);
            ActionOnWeaponChange();
            this.InvokeActionCancelEnabled(() => DoNormalForCurrentWeapon(), 1f);
        }

        //Switch Weapon
        public void ChangeWeapon(string weaponName)
        {
            // The first-person instance is used only if it exists and is active in the hierarchy;
            // otherwise the third-person one is used, which must exist.
            currentWeapon = (weapons.ContainsKey(weaponName) && weapons[weaponName].gameObject.activeInHierarchy) ? weapons[weaponName] : weaponsThirdPerson[weaponName];

            if (weapons.ContainsKey(weaponName))
            {
                weapons[weaponName].isUnlockedInMission = true;
            }
            // A switched-to weapon counts as unlocked in both instances.
            weaponsThirdPerson[weaponName].isUnlockedInMission = true;

            currentWeaponName = weaponName;

            DebugHelper.Log("Setting AnimatorController for : " + name, GetType().Name);

            // Only range weapons touch the laser; laserBeam must exist at this point.
            if (currentWeapon.weaponType == WeaponType.Range)
            {
                DebugHelper.Log("Assigning laser beam Line for : " + name, GetType().Name);

                // If the chosen instance has no laser drawer, the line is turned off before the
                // new Line is assigned.
                if (currentWeapon.laserDrawer == null)
                {
                    EnableLaserBeamLine(false);
                }

                // The line always comes from the third-person instance, even when currentWeapon is
                // the first-person one.
                laserBeam.Line = weaponsThirdPerson[weaponName].laserDrawer;

                if (laserBeam.Line != null && !laserBeam.Line.gameObject.activeInHierarchy)
                {
                    laserBeam.Line.gameObject.SetActive(true);
                }

                if (IsLocalPlayer())
                {
                    DebugHelper.Log("Enabling LaserLine when Changing weapon", GetType().Name);
                    if (currentWeapon.laserDrawer)
                    {
                        EnableLaserBeamLine(true);
                    }
                    // The raycast needs playerManager to agree that this is the local player, as
                    // well as Mediator.
                    if (playerManager.IsLocalPlayer())
                    {
                        EnableLaserBeamRaycast(true);
                    }
                    AudioManager.Instance.PlaySFX("Gun Change2", myTransform, 100);
                }
            }

            if (IsLocalPlayer() && currentWeapon != null && playerManager.playerUiManager != null)
            {
                playerManager.playerUiManager.OnWeaponChanged(currentWeapon.ClipSize, currentWeapon.CurrentAmmo, currentWeapon.weaponType);
            }

            // ActionOnWeaponChange runs before weaponChanged, so WeaponSetManager and the UI are
            // updated before subscribers run.
            ActionOnWeaponChange();
            OnWeaponChanged();
        }

        public void UpdateTotalAmmoCount(int totalAmmoCount, string weaponName)
        {
            if (weapons.ContainsKey(weaponName))
            {
                weapons[weaponName].UpdateTotalAmmoCount(totalAmmoCount);
            }
            if (weaponsThirdPerson.ContainsKey(weaponName))
            {
                weaponsThirdPerson[weaponName].UpdateTotalAmmoCount(totalAmmoCount);
            }
        }

        /// <summary>
        /// Adds count purchased rounds to both instances; a "FragGrenade" purchase also raises
        /// weaponselector's grenade count.
        /// </summary>
        public void AmmoPurchased(string weaponName, int count = 1)
        {
            if (weapons.ContainsKey(weaponName))
            {
                weapons[weaponName].AddPurchasedAmmunition(count);
            }
            if (weaponsThirdPerson.ContainsKey(weaponName))
            {
                weaponsThirdPerson[weaponName].AddPurchasedAmmunition(count);
            }
            if (weaponName == "FragGrenade")
            {
                weaponselector.GrendePurchased(count);
            }
        }

        public void UpdateCurrentAmmoCount(int currentAmmoCount, string weaponName)
        {
            if (weapons.ContainsKey(weaponName))
            {
                weapons[weaponName].UpdateCurrentAmmoCount(currentAmmoCount);
            }
            if (weaponsThirdPerson.ContainsKey(weaponName))
            {
                weaponsThirdPerson[weaponName].UpdateCurrentAmmoCount(currentAmmoCount);
            }
        }

        /// <summary>
        /// Sets current ammo first, then total ammo, on both instances of the named weapon.
        /// </summary>
        public void UpdateAmmoCount(int currentAmmoCount, int totalAmmoCount, string weaponName)
        {
            UpdateCurrentAmmoCount(currentAmmoCount, weaponName);
            UpdateTotalAmmoCount(totalAmmoCount, weaponName);
        }

        public void SetCurrentWeaponName(string weaponName)
        {
            currentWeaponName = weaponName;
        }

        public void UpdateWeaponDamage(string weaponName)
        {

            // Damage is read from the weapon's upgrade parameters at the upgrade level stored in
            // Gamedata for that name; both lookups must succeed.
            float weaponDamage = torrelio.ui.mazemilitia.WeaponUpgradeDataHolder.Instance.GetWeaponUpgradeDataOf(weaponName).weaponUpgradeParameters[torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.upgradeLevel[weaponName]].damage;

            if (weapons.ContainsKey(weaponName))
            {
                weapons[weaponName].UpdateDamage(weaponDamage);
            }
            if (weaponsThirdPerson.ContainsKey(weaponName))
            {
                weaponsThirdPerson[weaponName].UpdateDamage(weaponDamage);
            }
        }

        void GivePlayerAuthorityStatusInWeapons()
        {
            SetPlayerAuthorityStatusInWeapons(true);
        }

        /// <summary>
        /// Walks every registered id; the first-person instance is updated only when one exists,
        /// and every id must have a third-person instance.
        /// </summary>
        public void SetPlayerAuthorityStatusInWeapons(bool isLocal)
        {
            for (int i = 0; i < weaponIndexes.Count; i++)
            {
                if (weapons.Count > 0 && weapons.ContainsKey(weaponIdMapping[weaponIndexes[i]]))
                {
                    weapons[weaponIdMapping[weaponIndexes[i]]].SetPlayerAuthorityStatus(isLocal);
                }
                weaponsThirdPerson[weaponIdMapping[weaponIndexes[i]]].SetPlayerAuthorityStatus(isLocal);
            }
        }

        /// <summary>
        /// Another player took this player's current weapon: both instances are hidden and told
        /// about it, and the third-person one must exist for anything to happen.
        /// </summary>
        public void YourWeaponPickedUp()
        {
            if (weaponsThirdPerson.ContainsKey(currentWeaponName) && weaponsThirdPerson[currentWeaponName] != null)
            {
                if (weapons.ContainsKey(currentWeaponName) && weapons[currentWeaponName] != null)
                {
                    weapons[currentWeaponName].gameObject.SetActive(false);
                    weapons[currentWeaponName].ThisWeaponPickedUpByOther();
                }
                if (weaponsThirdPerson.ContainsKey(currentWeaponName) && weaponsThirdPerson[currentWeaponName] != null)
                {
                    weaponsThirdPerson[currentWeaponName].gameObject.SetActive(false);
                    weaponsThirdPerson[currentWeaponName].ThisWeaponPickedUpByOther();
                }
            }
        }

        /// <summary>
        /// weapon is the dropped instance; its ammo counts are copied into this player's instances
        /// of the same name, and the previous owner is told by targetUniqueId.
        /// </summary>
        public void PickUpGun(WeaponCommonProperties weapon, int targetUniqueId)
        {
            if (weapon != null && weapon.gameObject.activeInHierarchy)
            {
                if (weapons.ContainsKey(weapon.weaponName))
                {
                    weapons[weapon.weaponName].YouPickedUpThisWeapon(weapon.CurrentAmmo, weapon.TotalAmmo);
                }
                if (weaponsThirdPerson.ContainsKey(weapon.weaponName))
                {
                    weaponsThirdPerson[weapon.weaponName].YouPickedUpThisWeapon(weapon.CurrentAmmo, weapon.TotalAmmo);
                }
                SendYouPickedUpWeaponOf((short)targetUniqueId);
                LoadUpgradeLevelData(weapon.weaponId, (byte)weapon.UpgradeLevel);

                // A different weapon goes through WeaponSetManager's in-game purchase path; the
                // weapon already held just gets its ammo set in weaponselector.
                if (currentWeaponName != weapon.weaponName)
                {
                    WeaponSetManager.Instance.WeaponPurchasedInGame(weapon.weaponName);
                }
                else
                {
                    weaponselector.SetCurrentWeaponAmmo(weapon.TotalAmmo);
                    weaponselector.CurrentAmmo = weapon.CurrentAmmo;
                }
            }
        }

        /// <summary>
        /// Turns this into a remote copy: first-person instances and selector weapons are emptied
        /// and the laser component is destroyed, so later first-person lookups fall through to the
        /// third-person path.
        /// </summary>
        public void NotLocalPlayer()
        {
            weapons.Clear();
            weaponselector.Weapons = new Transform[0];
            UnityEngine.Object.Destroy(laserBeam);
        }

        /// <summary>
        /// Local only, and only for a first-person weapon: sets currentWeaponName without touching
        /// currentWeapon, then runs the camera-mode resolver if one is set.
        /// </summary>
        public void ResolveNextWeaponConflicts(string weaponName)
        {
            if (IsLocalPlayer())
            {
                if (weapons.ContainsKey(weaponName))
                {
                    currentWeaponName = weaponName;
                    if (cameraModeResolverCommand != null)
                    {
                        cameraModeResolverCommand.Execute();
                    }
                }
            }
        }

        /// <summary>
        /// Local only; the id must be mapped and have a first-person instance, or the lookup
        /// throws. Returns false for other players.
        /// </summary>
        public bool SupportsCameraMode(byte weapoId, CameraMode cameraMode)
        {
            bool isContains = false;

            if (IsLocalPlayer())
            {
                isContains = weapons[weaponIdMapping[weapoId]].supportedCameraModes.Contains(cameraMode);
            }

            return isContains;
        }

        /// <summary>
        /// Returns -1 when the id is unknown or has no first-person instance, so 0 means the weapon
        /// is known but supports no mode.
        /// </summary>
        public int NoOfSupportedCameraModes(byte weaponId)
        {
            int count = -1;
            if (weaponIdMapping.ContainsKey(weaponId))
            {
                if (weapons.ContainsKey(weaponIdMapping[weaponId]))
                {
                    count = weapons[weaponIdMapping[weaponId]].supportedCameraModes.Count;
                }
            }
            return count;
        }

        /// <summary>
        /// False for other players, with no current weapon, or when the current weapon has no
        /// first-person instance.
        /// </summary>
        public bool CurrentWepaonSupportsCameraMode(CameraMode cameraMode)
        {
            bool isContains = false;

            if (IsLocalPlayer() && currentWeapon != null && weapons.ContainsKey(currentWeapon.weaponName))
            {
                isContains = weapons[currentWeapon.weaponName].supportedCameraModes.Contains(cameraMode);
            }

            return isContains;
        }

        void DoNormalForCurrentWeapon()
        {
            if (currentWeapon != null)
            {
                if (weapons.ContainsKey(currentWeapon.weaponName))
                {
                    weapons[currentWeapon.weaponName].gameObject.SetActive(true);
                    weapons[currentWeapon.weaponName].CallDoNormal();
                }
                if (weaponsThirdPerson.ContainsKey(currentWeapon.weaponName))
                {
                    weaponsThirdPerson[currentWeapon.weaponName].gameObject.SetActive(true);
                    weaponsThirdPerson[currentWeapon.weaponName].CallDoNormal();
                }
            }
        }

        /// <summary>
        /// Local only: tells WeaponSetManager the new name and refreshes the UI clip and ammo
        /// display.
        /// </summary>
        void ActionOnWeaponChange()
        {
            if (IsLocalPlayer())
            {
                DebugHelper.Log("Weapon changed : " + gameObject.GetInstanceID());
                WeaponSetManager.Instance.WeaponChanged(currentWeaponName);
                if (currentWeapon != null && playerManager.playerUiManager != null)
                {
                    playerManager.playerUiManager.OnWeaponChanged(currentWeapon.ClipSize, currentWeapon.CurrentAmmo, currentWeapon.weaponType);
                }
            }
        }

        /// <summary>
        /// Requests the name stored while dead, if any, then resets to string.Empty so later
        /// requests made while dead are dropped until another purchase.
        /// </summary>
        void GiveDeathTimePurchasedWeapon()
        {
            if (!string.IsNullOrEmpty(_deathTimePurchasedWeapon))
            {
                OnWeaponRequested(_deathTimePurchasedWeapon);
            }
            _deathTimePurchasedWeapon = string.Empty;
        }

        /// <summary>
        /// Reloads data for all weapons except thrown ones.
        /// </summary>
        void LoadWeaponData()
        {
            foreach (WeaponCommonProperties weapon in weapons.Values)
            {
                if (weapon.weaponType != WeaponType.Thrown)
                {
                    weapon.LoadWeaponData();
                }
            }
            // The loop counts weaponsThirdPerson but indexes through weaponIndexes; both are
            // filled together in InitializeGunList, so their lengths match.
            for (int i = 0; i < weaponsThirdPerson.Count; i++)
            {
                if (weaponsThirdPerson[weaponIdMapping[weaponIndexes[i]]].weaponType != WeaponType.Thrown)
                {
                    weaponsThirdPerson[weaponIdMapping[weaponIndexes[i]]].LoadWeaponData();
                }
            }
        }

        /// <summary>
        /// Subscribed to every weapon's weaponTriggeredIntoWall: the laser goes off while the
        /// weapon is in a wall and comes back when it leaves.
        /// </summary>
        void CurrentWeaponTriggeredInWall(bool triggered)
        {
            SwitchOnLaser(!triggered);
        }

        /// <summary>
        /// Called once from Start: first-person weapons only for the local player, third-person
        /// weapons for all; Add throws on a repeated name or id.
        /// </summary>
        public void InitializeGunList(bool isLocalPlayer)
        {
            if (isLocalPlayer)
            {
                // This local array hides the field, hence this.weapons below.
                Transform[] weapons = weaponselector.Weapons;
                for (int i = 0; i < weapons.Length; i++)
                {
                    WeaponCommonProperties weapon = weapons[i].GetComponent<WeaponCommonProperties>();
                    weapon.InitializeWeapon();
                    weapon.weaponTriggeredIntoWall += CurrentWeaponTriggeredInWall;
                    this.weapons.Add(weapon.weaponName, weapon);
                    weapon.isUnlockedInMission = WeaponSetManager.Instance.IsGunUnlocked(weapon.weaponName);
                }
            }

            Transform[] thirdPersonWeapons = weaponselector.thirdPersonWeapons;
            for (int i = 0; i < thirdPersonWeapons.Length; i++)
            {
                WeaponCommonProperties weapon = thirdPersonWeapons[i].GetComponent<WeaponCommonProperties>();
                weapon.InitializeWeapon();
                weapon.weaponTriggeredIntoWall += CurrentWeaponTriggeredInWall;

                weaponsThirdPerson.Add(weapon.weaponName, weapon);
                weapon.isUnlockedInMission = WeaponSetManager.Instance.IsGunUnlocked(weapon.weaponName);
                // Ids are appended in the thirdPersonWeapons order, which makes each position in
                // weaponIndexes a selector slot.
                weaponIndexes.Add(weapon.weaponId);
                weaponIdMapping.Add(weapon.weaponId, weapon.weaponName);
            }
            // Raised after both dictionaries and the id tables are complete.
            OnInitializedWeaponProperties();
        }

        /// <summary>
        /// Uses the saved "FragGrenade" count when Gamedata has one; otherwise uses the default
        /// ammo from the upgrade data.
        /// </summary>
        private void SetGrenadeCount()
        {
            int grenadeCount;
            if (torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.ammoCount.Contains("FragGrenade"))
            {
                grenadeCount = torrelio.ui.mazemilitia.DataManager.Instance.Gamedata.ammoCount["FragGrenade"];
            }
            else
            {
                grenadeCount = torrelio.ui.mazemilitia.WeaponUpgradeDataHolder.Instance.GetWeaponUpgradeDataOf("FragGrenade").ammoParameters.defaultAmmo;
            }
            weaponselector.SetGrenadeCount(grenadeCount);
        }

        void Awake()
        {
            // Runs before Start, where IsLocalPlayer first dereferences Mediator.
            WeaponManagerMediator.CreateInstance(this);
            if (weaponselector == null)
            {
                weaponselector = GetComponent<weaponselector>();
            }
            myTransform = transform;
            SetGrenadeCount();
        }

        void Start()
        {
            // Gun lists must exist before the primary gun request, because OnWeaponRequested looks
            // up weaponsThirdPerson and weaponIndexes.
            InitializeGunList(IsLocalPlayer());

            if (IsLocalPlayer())
            { 
                WeaponSetManager.Instance.Initialize();
                SetCurrentWeaponName(WeaponSetManager.Instance.PrimaryGun);
                // In the tutorial the primary gun name is set but not requested.
                if (!playerManager.isInTutorial)
                {
                    OnWeaponRequested(WeaponSetManager.Instance.PrimaryGun);
                }
            }

            // Every player starts without weapon authority; it is set to true later by spawn,
            // restart or freeze time.
            SetPlayerAuthorityStatusInWeapons(false);
        }

        void OnDestroy()
        {
            _isTakingTrial = false;
        }

        /// <summary>
        /// With default timing: waits 2s, polls every two frames until
        /// playerManager.eventRegistered, waits 3s, then sends the change event at 5s, 5.5s and 6s
        /// after Initialization.
        /// </summary>
        IEnumerator< float > WeaponChangeInStartCoroutine()
        {
            yield return Timing.WaitForSeconds(timeToWaitBeforeWeaponInit);
            if (IsLocalPlayer() && !_isTakingTrial)
            {
                while (!playerManager.eventRegistered)
                {
                    yield return 0f;
                    yield return 0f;
                }
                yield return Timing.WaitForSeconds(3);
                for (int i = 0; i < 3; i++)
                {
                    SendWeaponChangedEvent(weaponsThirdPerson[currentWeaponName].weaponId, (byte)weaponsThirdPerson[currentWeaponName].UpgradeLevel);
                    yield return Timing.WaitForSeconds(0.5f);
                }
            }
            yield return 0f;
        }
    }
}
