/*
 * Runs a remote-bomb weapon for a player model. Input flags set from outside are read once per
 * frame in Update. A press either places a bomb or, once a placed bomb is armed, detonates every
 * placed bomb. Placing costs one loaded charge, and firing refills the charges from reserve ammo
 * after a delay. The bombready and _canBombBePlaced flags switch between placing and detonating.
 * Ammo changes are mirrored into the player's weaponselector. HasAuthorityToUse decides which
 * physics layer a bomb gets and whether placement is sent on as a "PlaceBomb" state change.
 */
using System;
using System.Collections.Generic;
using MovementEffects;
using PathologicalGames;
using Photon;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// Registers itself with WeaponCommonProperties in Awake as that object's weapon-function
    /// handler.
    /// </summary>
    public class remoterThirdPerson : MonobehaviorBase, IWeaponFunctions
    {
        public Vector3 normalposition;

        public Vector3 retractPos;

        public float aimFOV = 45f;

        public float normalFOV = 65f;

        public float weaponnormalFOV = 32f;

        public float weaponaimFOV = 20f;

        public float speed = 1f;

        public float smoothdamping = 2f;

        public string fireSound;

        public string placeSound;

        public string readySound;

        public string reloadSound;

        public AnimationClip placeAnim;

        public AnimationClip fireAnim;

        public AnimationClip readyAnim;

        public AnimationClip hideAnim;

        public LayerMask mask;

        public Transform handbomb;

        public Transform bombprefab;

        public Transform bombposition;

        public Camera weaponcamera;

        public float placeWaitTime = 0.5f;

        public float fireWaitTime = 1f;

        public float reloadWaitTime = 1f;

        public float runYrotation;

        public float runXrotation = 20f;

        public Vector3 runposition = Vector3.zero;

        private float nextField;

        private float weaponnextfield;

        private Vector3 wantedrotation;

        private Transform bombInstance;

        /// <summary>
        /// Set true only while setThrowGrenade's half-second window is running.
        /// </summary>
        private bool retract;

        private bool isreloading;

        public Transform player;

        public Transform grenadethrower;

        private bool usageLimitApplied;

        public int usageLimit = 0;

        /// <summary>
        /// Goes up by one for each bomb spawned in setbomb and is checked against usageLimit after
        /// each detonation; OnRoundLimitCompleted resets it.
        /// </summary>
        public int usageCount;

        private playercontroller playercontrol;

        private weaponselector inventory;

        /// <summary>
        /// Bombs placed but not yet set off; firing, respawning, round reset or a sync message
        /// clears or replaces the list.
        /// </summary>
        public List<remotebomb> detonators = new List<remotebomb>();

        /// <summary>
        /// Becomes true only after setbomb finishes both halves of its wait, and makes the next
        /// fire press detonate instead of place.
        /// </summary>
        private bool bombready;

        private Animation myanimation;

        private ThirdPersonAnimationController thirdPersonAnimationController;

        private Vector3 startingLocalRotation;

        public float damage;

        public RPGHelper aimHelper;

        public int ammo = 200;

        public int currentammo = 20;

        public int clipSize = 20;

        private bool canreload = true;

        private bool useWeapon = true;

        /// <summary>
        /// Is false from the moment placement starts until the detonation delay in setfire has
        /// passed, so only one bomb cycle runs at a time.
        /// </summary>
        private bool _canBombBePlaced = true;

        public remoter.SyncRemoteBombs syncRemoteBombs;

        public Action remoterPlaced;

        public Action usableCountUsed;

        private WeaponCommonProperties weaponProperties;

        /// <summary>
        /// Update clears all four flags at its end, so each input set from outside acts for a
        /// single frame.
        /// </summary>
        public bool FireInput { get; set; }
        public bool ReloadInput { get; set; }
        public bool ThrowGrenadeInput { get; set; }
        public bool AimInput { get; set; }

        public void OnSyncRemoteBombs(List<remotebomb> detonators) {
            if (syncRemoteBombs != null) syncRemoteBombs(detonators);
        }

        private void OnRemoterPlaced() {
            if (this.remoterPlaced == null) return;
            this.remoterPlaced();
        }

        private void OnUsableCountUsed() {
            if (usableCountUsed == null) return;
            usableCountUsed();
        }

        /// <summary>
        /// Clears first so the local list becomes an exact copy of the received list; an empty list
        /// leaves no bombs.
        /// </summary>
        public void OnSyncRemoteBombsListener(List<remotebomb> detonators)
        {
            this.detonators.Clear();
            if (detonators.Count > 0) {
                this.detonators.AddRange(detonators);
            }
        }

        public void OnPlayerViewChanged() {
            // Nothing to do here
        }

        /// <summary>
        /// Pushes the starting ammo and damage into WeaponCommonProperties and subscribes
        /// TriggerMethod, so a "PlaceBomb" state change from elsewhere places a bomb here. Both FOV
        /// fields are read from a Camera on weaponcamera's parent, so that parent must carry one.
        /// player falls back to the hierarchy root.
        /// </summary>
        private void Awake() {
            weaponProperties = GetComponent<WeaponCommonProperties>();
            weaponProperties.SetAmmoCount(currentammo, ammo);
            weaponProperties.Damage = damage;
            weaponProperties.RegisterWeaponFunctions(this, false);
            weaponProperties.stateChangeTrigger += TriggerMethod;

            usageLimitApplied = weaponProperties.usageLimitApplied;
            usageLimit = weaponProperties.usageLimit;
            normalposition = myTransform.localPosition;
            retractPos = normalposition;
            runposition = normalposition;
            normalFOV = weaponcamera.transform.parent.GetComponent<Camera>().fieldOfView;
            weaponnormalFOV = weaponcamera.transform.parent.GetComponent<Camera>().fieldOfView;
            if (player == null)
            {
                player = myTransform.root;
            }

            thirdPersonAnimationController = GetComponentInParent<ThirdPersonAnimationController>();
            playercontrol = player.GetComponent<playercontroller>();
        }

        /// <summary>
        /// Only the ammoCountUpdated handler is removed here; the stateChangeTrigger subscription
        /// made in Awake is left in place.
        /// </summary>
        private void OnDestroy() {
            if (GetComponent<WeaponCommonProperties>() != null) {
                GetComponent<WeaponCommonProperties>().ammoCountUpdated -= UpdateAmmoCount;
            }
        }

        public void UpdateAmmoCount(int currentAmmo, int totalAmmo) {
            currentammo = currentAmmo;
            ammo = totalAmmo;
        }

        private void SetRuntimeAnimatorController()
        {
            if (thirdPersonAnimationController != null)
            {
                thirdPersonAnimationController.SetDefaultRuntimeAnimatorController();
            }
        }

        /// <summary>
        /// The hand bomb is shown first, and onstart may hide it again when bombs are already
        /// placed or no ammo remains.
        /// </summary>
        private void OnEnable()
        {
            SetRuntimeAnimatorController();

            handbomb.gameObject.SetActive(true);
            onstart();
        }

        private void OnDisable()
        {
            OnPlayerViewChanged();
            handbomb.gameObject.SetActive(false);
        }

        private void Start()
        {
            startingLocalRotation = myTransform.localEulerAngles;
            nextField = normalFOV;
            weaponnextfield = weaponnormalFOV;
        }

        /// <summary>
        /// Skipped on copies without authority, which act only through TriggerMethod and the other
        /// public methods. The order is reload, grenade, ammo check, then fire.
        /// </summary>
        private void Update()
        {
            if (!HasAuthorityToUse) return;

            if (ReloadInput && (currentammo != clipSize && ammo > 0))
            {
                reload();
            }

            // A grenade is allowed at most once per second of level time, counted from
            // inventory.lastGrenade.
            if (ThrowGrenadeInput && inventory.grenade > 0 && Time.timeSinceLevelLoad > inventory.lastGrenade + 1)
            {
                inventory.lastGrenade = Time.timeSinceLevelLoad;
                ThrowGrenade();
            }

            // With no reserve ammo, reloading is switched off. With no loaded charge and no bomb
            // waiting either, placing is blocked and a fire press only plays the dry-fire sound.
            if (ammo <= 0)
            {
                canreload = false;
                if (!bombready && currentammo <= 0)
                {
                    _canBombBePlaced = false;
                    if (FireInput)
                    {
                        AudioManager.Instance.PlaySFXIfNotPlaying("dryfire", myTransform, 100);
                    }
                }
            }
            else
            {
                canreload = true;
            }

            if (FireInput)
            {

                // _canBombBePlaced stays false while a bomb is ready, so one press does not both
                // detonate and place.
                if (bombready)
                {
                    fire();
                }

                if (_canBombBePlaced && !bombready)
                {
                    useWeapon = true;

                    if (useWeapon)
                    {
                        // Cleared before placebomb so that presses in later frames cannot start a
                        // second placement while setbomb is still waiting.
                        _canBombBePlaced = false;
                        placebomb();
                    }                   
                }
            }

            FireInput = false;
            ReloadInput = false;
            ThrowGrenadeInput = false;
            AimInput = false;
        }

        public void doRetract()
        {
            if (aimHelper)
            {
                aimHelper.MaroVaroAvyo(false);
            }
        }

        /// <summary>
        /// Placed bombs that outlive a disable make the weapon start armed, and the hand bomb is
        /// shown only when nothing is placed. The weaponselector is fetched lazily from player on
        /// first enable.
        /// </summary>
        private void onstart()
        {
            bombready = detonators.Count > 0;
            _canBombBePlaced = !bombready;

            handbomb.gameObject.SetActive(!bombready);

            // With reserve, loaded charges and placed bombs all at zero, the hand bomb stays
            // hidden and placing stays blocked.
            if (ammo <= 0 && currentammo <= 0 && !bombready)
            {
                handbomb.gameObject.SetActive(false);
                _canBombBePlaced = false;
            }

            if (inventory == null)
            {
                inventory = player.GetComponent<weaponselector>();
            }

            inventory.InitCurrentWeaponAmmo(ammo);
            inventory.ShowAim(false);
            if (isreloading)
            {
                reload();
            }
            else
            {
                AudioManager.Instance.PlaySFX(readySound, myTransform, 100);
            }
        }

        public void fire()
        {
            inventory.FireWeapon();
            Timing.RunCoroutine(setfire());
        }

        /// <summary>
        /// Sets off and forgets every placed bomb right away, then waits fireWaitTime plus 0.1 s
        /// before placing is allowed again; with fireWaitTime 1 that is 1.1 s. After the wait it
        /// raises usableCountUsed if the usage limit is reached, then refills from reserve if any
        /// is left.
        /// </summary>
        private IEnumerator<float> setfire() {
            for (int i = 0; i < detonators.Count; i++) {
                detonators[i].detonate();
            }

            detonators.Clear();

            AudioManager.Instance.PlaySFX(fireSound, myTransform, 100);
            if (thirdPersonAnimationController != null)
            {
                thirdPersonAnimationController.SetTrigger("Fire");
            }

            bombready = false;

            yield return Timing.WaitForSeconds(fireWaitTime);
            yield return Timing.WaitForSeconds(.1f);

            _canBombBePlaced = true;

            if (usageLimitApplied && usageCount >= usageLimit) {
                OnUsableCountUsed();
            }

            if (ammo > 0) reload();
        }

        /// <summary>
        /// The early return needs both the reload block and authority, so a copy without authority
        /// reloads even when canreload is false.
        /// </summary>
        public void reload()
        {
            if (!canreload && HasAuthorityToUse) return;

            Timing.RunCoroutine(setreload(reloadWaitTime));
            AudioManager.Instance.PlaySFX(reloadSound, myTransform, 100);
        }

        public void doNormal()
        {
            if (aimHelper)
            {
                aimHelper.MaroVaroAvyo(true);
            }
        }

        /// <summary>
        /// The copy with authority sends "PlaceBomb" through the weaponselector. Other copies reach
        /// this method through TriggerMethod. The charge is taken at once, while the bomb itself
        /// spawns later in setbomb.
        /// </summary>
        private void placebomb()
        {
            if (HasAuthorityToUse)
                inventory.StateChangeTrigger("PlaceBomb");
            Timing.RunCoroutine(setbomb(placeWaitTime));
            AudioManager.Instance.PlaySFX(placeSound, myTransform, 100);
            if (thirdPersonAnimationController != null)
            {
                thirdPersonAnimationController.SetTrigger("Reload");
            }

            currentammo--;
            inventory.CurrentAmmo = currentammo;
        }

        public void ClearDetonatorList()
        {
            detonators.Clear();
        }

        /// <summary>
        /// The wait is split in half: the bomb spawns at the midpoint, and it is armed only at the
        /// end.
        /// </summary>
        private IEnumerator<float> setbomb(float waitTime)
        {
            yield return Timing.WaitForSeconds(waitTime * .5f);
            handbomb.gameObject.SetActive(false);
            // Spawned from the "Bullet" pool at bombposition with a random rotation.
            bombInstance = PoolManager.Pools["Bullet"].Spawn(
                bombprefab,
                bombposition.transform.position,
                Random.rotation
                );
            // Scale is twice the root's x scale, so a root scale of 0.5 gives a bomb scale of 1.
            bombInstance.localScale = Constants.vector3One * myTransform.root.localScale.x * 2;
            if (HasAuthorityToUse)
            {
                // The own player's bomb goes on "LandmineSelf" and everyone else's on "Landmine".
                bombInstance.gameObject.SetLayer(LayerMask.NameToLayer("LandmineSelf"), true);
            }
            else
            {
                bombInstance.gameObject.SetLayer(LayerMask.NameToLayer("Landmine"), true);
            }

            // The new bomb is given the owning root object, the current damage and the weapon id,
            // which it carries when it explodes.
            detonators.Add(bombInstance.GetComponent<remotebomb>());
            detonators[detonators.Count - 1].owner = myTransform.root.gameObject;
            detonators[detonators.Count - 1].damage = weaponProperties.Damage;
            detonators[detonators.Count - 1].sourceWeaponId = weaponProperties.weaponId;


            if (HasAuthorityToUse)
            {
                mask = Utility.RemoveLayerFromMask(mask, "Player");
            }
            else
            {
                mask = Utility.RemoveLayerFromMask(mask, "Body");
            }
            usageCount++;
            if (HasAuthorityToUse)
                OnRemoterPlaced();
            yield return Timing.WaitForSeconds(waitTime * .5f);
            _canBombBePlaced = false;
            bombready = true;
        }

        /// <summary>
        /// Climbing and weapon switching stay locked for the whole waitTime. The ammo moves at the
        /// halfway point.
        /// </summary>
        private IEnumerator<float> setreload(float waitTime)
        {
            playercontrol.canclimb = false;
            inventory.CanSwitch = false;
            int oldammo = currentammo;
            handbomb.gameObject.SetActive(true);
            yield return Timing.WaitForSeconds(waitTime * .5f);
            // Tops the clip up from reserve as far as the reserve allows. With clipSize 20,
            // currentammo 5 and ammo 40, 15 move across, giving 20 loaded and 25 left. With ammo
            // 3, the result is 8 loaded and 0 left.
            currentammo = oldammo + Mathf.Min(clipSize - oldammo, ammo);
            inventory.CurrentAmmo = currentammo;
            ammo = ammo - (currentammo - oldammo);
            inventory.UpdateCurrentWeaponAmmo(ammo);
            yield return Timing.WaitForSeconds(waitTime * .5f);
            inventory.CanSwitch = true;
            playercontrol.canclimb = true;
        }

        /// <summary>
        /// The grenade thrower object is active only for the half second after "throwstuff" is sent
        /// to it.
        /// </summary>
        private IEnumerator<float> setThrowGrenade() {
            retract = true;
            grenadethrower.gameObject.SetActive(true);
            if (thirdPersonAnimationController != null)
            {
                thirdPersonAnimationController.SetTrigger("GT");
            }

            grenadethrower.gameObject.SendMessage("throwstuff");

            yield return Timing.WaitForSeconds(.5f);

            retract = false;

            grenadethrower.gameObject.SetActive(false);
        }

        /// <summary>
        /// Replaces the reserve count with the given value and passes it back to the
        /// weaponselector.
        /// </summary>
        private void pickAmmo(int inventoryAmmo)
        {
            ammo = inventoryAmmo;
            inventory.UpdateCurrentWeaponAmmo(ammo);
        }

        /// <summary>
        /// Any trigger other than "PlaceBomb" is ignored.
        /// </summary>
        public void TriggerMethod(string trigger) {
            if (trigger.Equals("PlaceBomb")) {
                placebomb();
            }
        }

        public void ThrowGrenade() {
            inventory.ThrowGrenade();
            Timing.RunCoroutine(setThrowGrenade());
        }

        /// <summary>
        /// Only a local copy should get true; placing, reloading and Update all branch on this
        /// flag.
        /// </summary>
        public void SetPlayerAuthorityStatus(bool isLocal)
        {
            HasAuthorityToUse = isLocal;
        }

        public void InitializePlayerAuthority() {
            HasAuthorityToUse = true;
        }

        public bool HasAuthorityToUse { get; set; }

        public void UpdateDamage(float damageReceived) {
            this.damage = damageReceived;
        }

        public void UpdateClipSize(int clipSizeReceived) {
            this.clipSize = clipSizeReceived;
        }

        /// <summary>
        /// Destroys the object of each placed bomb, skipping null entries, before emptying the
        /// list.
        /// </summary>
        public void OnPlayerRespawned() {
            for (int i = 0; i < detonators.Count; i++)
            {
                if(detonators[i] != null) Destroy(detonators[i].gameObject);
            }
            ClearDetonatorList();
        }

        /// <summary>
        /// Usage count is reset only when a usage limit is applied; the placed bombs are removed in
        /// either case.
        /// </summary>
        public void OnRoundLimitCompleted()
        {
            if(usageLimitApplied) usageCount = 0;
            OnPlayerRespawned();
        }

        /// <summary>
        /// The last component in the list is taken as the weapon model and parented under handbomb
        /// with an identity local transform. An empty list throws.
        /// </summary>
        public void SetReferences(List<Component> references) {
            var weaponObj = references[references.Count - 1].gameObject;
            weaponObj.transform.SetParent(handbomb, false);
            weaponObj.transform.localPosition = Constants.vector3Zero;
            weaponObj.transform.localRotation = Constants.quaternionIdentity;
            weaponObj.transform.localScale = Constants.vector3One;
        }
    }
}
