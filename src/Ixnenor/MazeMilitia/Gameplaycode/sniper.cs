/*
 * Drives a first-person sniper rifle each frame for the player who has authority over it. Input
 * flags are set from outside, read once in Update and then cleared. Update eases the main and
 * weapon camera fields of view, moves the gun between its hip, scoped and retracted poses, and
 * starts fire, reload and grenade coroutines, which run on MovementEffects' Timing. Firing and
 * reloading are gated by the legacy Animation component, so a shot or reload cannot start while
 * any clip plays. Ammo is mirrored into the weaponselector inventory, and combat stats are pushed
 * into the raycastfire component in onstart.
 */
using System.Collections;
using System.Collections.Generic;
using MovementEffects;
using PathologicalGames;
using UnityEngine;
using Ixnenor.MazeMilitia.Interfaces;

namespace Ixnenor.MazeMilitia.Gameplaycode {
   public class sniper: MonobehaviorBase,IWeaponFunctions{


	   public Vector3 normalposition;
	   public float aimFOV = 45f;
	   public float normalFOV = 65f;
	   public float weaponnormalFOV = 32f;
	   public float weaponaimFOV = 20f;
	   public Vector3 aimposition;
	   public Vector3 retractPos;
	   public float force = 500f;
	   public float damage = 50f;
	   public float range = 100f;
	   public float speed;
	   public string fireSound;
	   public string readySound;
	   public string reloadSound;
	   public AnimationClip fireAnim;
	   public AnimationClip reloadAnim;
	   public AnimationClip readyAnim;
	   public AnimationClip ejectshellAnim;
	   public AnimationClip hideAnim;
	   public GameObject shell;
	   public Transform shellPos;
	   public int ammoToReload = 20;
	   public int projectilecount = 1;

	   public float shellejectdelay;
	   public float inaccuracy = 0.02f;
	   public float spreadNormal = 0.08f;
	   public float spreadAim = 0.02f;
	   public float smoothdamping = 2f;
	   public float recoil = 5f;
	   public float fireAnimSpeed = 1.1f;

	   public int ammo = 200;
	   public int currentammo = 20;
	   public int clipSize = 20;

	   public Transform muzzle;
	   public Camera weaponcamera;
	   public Transform recoilCamera;
	   public float runXrotation = 20f;
	   public float runYrotation;
	   public Vector3 runposition = Vector3.zero;

	   /// <summary>
	   /// Target fields of view that Update lerps the main and weapon cameras toward; set from the
	   /// aim, hip and retract branches.
	   /// </summary>
	   float nextField;
	   float weaponnextfield;

	   Vector3 wantedrotation;

	   /// <summary>
	   /// While true, Update blocks firing and aiming and pulls the gun toward retractPos;
	   /// setThrowGrenade holds it for 0.5 s.
	   /// </summary>
	   bool retract;
	   bool canaim = true;
	   bool canfire = true;
	   bool isreloading;
	   bool canreload = true;

	   public Transform grenadethrower;
	   public Transform rayfirer;
	   public Transform player;

	   public MeshRenderer scope;
	   public Camera scopeCamera;
	   public Material scopeMaterialAim;
	   public Material scopeMaterial;

		Vector3 _tempMuzzleRotation = Constants.vector3Zero;
		raycastfire weaponfirer;
		playercontroller playercontrol;
		weaponselector inventory;
		Animation myanimation;
		Camera _currentMainCamera;

		/// <summary>
		/// Working copy of the gun's local position, so the pose moves build on it instead of
		/// reading the transform each frame.
		/// </summary>
		Vector3 _tempLocalPosition;
		float _step;

		float _newField;
		float _newfieldweapon;
		float _currentField;
		float _currentFieldWeapon;
		float _dt;


		public bool FireInput {
			get;
			set;
		}

		public bool ReloadInput {
			get;
			set;
		}
	   
		public bool ThrowGrenadeInput {
			get;
			set;
		}

		public bool AimInput {
			get;
			set;
		}


		/// <summary>
		/// Registers this weapon with WeaponCommonProperties and caches components from rayfirer,
		/// the player root and recoilCamera, so those references must be assigned in the inspector.
		/// </summary>
		void Awake ()
		{
			WeaponCommonProperties weaponCommonProperties = GetComponent<WeaponCommonProperties> ();
			weaponCommonProperties.SetAmmoCount (currentammo, ammo);
			weaponCommonProperties.RegisterWeaponFunctions (this, true);
			if (player == null) {
				player = myTransform.root;
			}

			weaponfirer = rayfirer.GetComponent<raycastfire> ();
			playercontrol = player.GetComponent<playercontroller> ();
			_currentMainCamera = recoilCamera.GetComponent<Camera> ();

		}

		/// <summary>
		/// Removes UpdateAmmoCount from the ammoCountUpdated event if the component is still
		/// present.
		/// </summary>
		void OnDestroy ()
		{
			if (GetComponent<WeaponCommonProperties> () != null) {
				GetComponent<WeaponCommonProperties> ().ammoCountUpdated -= UpdateAmmoCount;
			}
		}

		public void UpdateAmmoCount (int currentAmmo, int totalAmmo)
		{
			currentammo = currentAmmo;
			ammo = totalAmmo;
		}

		void OnEnable ()
		{
			// When the Animation is already set, samples the last frame of the fire clip so the
			// gun appears in that pose on enable.
			_tempLocalPosition = myTransform.localPosition;
			if (myanimation != null) {
				
				myanimation.Play (fireAnim.name);
				myanimation [fireAnim.name].normalizedTime = 1f;
				myanimation.Sample ();

			}
		}

		

		/// <summary>
		/// Uses myanimation, so SetReferences must run before Start.
		/// </summary>
		void Start ()
		{
			nextField = normalFOV;
			weaponnextfield = weaponnormalFOV;
			myanimation.Stop ();
			onstart ();
			myTransform.localPosition = normalposition;
		}


		void Update ()
		{
			if (!HasAuthorityToUse) {
				return;
			}
			// Only reloads if the clip is short and reserve ammo remains; reload itself still
			// checks animation and flags.
			if (ReloadInput && currentammo != clipSize && ammo > 0) {
				
				reload ();
			}

			_dt = Time.deltaTime;
			_step = speed * _dt;
			weaponfirer.Inaccuracy = inaccuracy;
			_currentField = _currentMainCamera.fieldOfView;
			_currentFieldWeapon = weaponcamera.fieldOfView;

           

           

			// The 0.02 band on either side stops endless tiny lerps. With t = dt * 2 at 60 fps (t
			// ≈ 0.033), going from 65 toward 45 gives about 64.33 on the first frame.
			if (_currentField - nextField > 0.02f || _currentField - nextField < -0.02f) {
				_newField = FastImplementations.Lerp (_currentField, nextField, _dt * 2f);
				_currentMainCamera.fieldOfView = _newField;
			}

			if (_currentFieldWeapon - weaponnextfield > 0.02f || _currentFieldWeapon - weaponnextfield < -0.02f) {
				_newfieldweapon = FastImplementations.Lerp (_currentFieldWeapon, weaponnextfield, _dt * 2f);
				weaponcamera.fieldOfView = _newfieldweapon;
			}


			// Allows at most one grenade per second, timed through the inventory's shared
			// lastGrenade.
			if (ThrowGrenadeInput && !isreloading && inventory.grenade > 0 && Time.timeSinceLevelLoad > inventory.lastGrenade + 1f) {

				inventory.lastGrenade = Time.timeSinceLevelLoad;
				ThrowGrenade ();
			}

			if (retract) {
				canfire = false;
				canaim = false;
				// Retracting moves at a fixed 5 units per second, not at speed.
				if (!FastImplementations.Equal (_tempLocalPosition, retractPos, 1e-07f)) {
					_tempLocalPosition = FastImplementations.MoveTowards (
						_tempLocalPosition,
						retractPos,
						5f * _dt
					);
					myTransform.localPosition = _tempLocalPosition;
				}
				weaponnextfield = weaponnormalFOV;
				nextField = normalFOV;
			} else {
				
				canfire = true;
				wantedrotation = Constants.vector3Zero;
				
				if (AimInput && canaim) {
					inaccuracy = spreadAim;
					// Materials are compared by hash code so the swap and scope camera toggle
					// happen only on the frame the state changes.
					if (scope != null && scope.sharedMaterial.GetHashCode () != scopeMaterialAim.GetHashCode ()) {
						
						scope.sharedMaterial = scopeMaterialAim;
						scopeCamera.gameObject.SetActive (true);
					}
					if (!FastImplementations.Equal (_tempLocalPosition, aimposition, 1e-07f)) {
						_tempLocalPosition = FastImplementations.MoveTowards (
							_tempLocalPosition,
							aimposition,
							_step
						);
						myTransform.localPosition = _tempLocalPosition;
					}
					weaponnextfield = weaponaimFOV;
					nextField = aimFOV;

				} else {
					inaccuracy = spreadNormal;
					if (scope != null && scope.sharedMaterial.GetHashCode () != scopeMaterial.GetHashCode ()) {
						
						scope.sharedMaterial = scopeMaterial;
						scopeCamera.gameObject.SetActive (false);
					}
					if (!FastImplementations.Equal (_tempLocalPosition, normalposition, 1e-07f)) {
						_tempLocalPosition = FastImplementations.MoveTowards (
							_tempLocalPosition,
							normalposition,
							_step
						);
						myTransform.localPosition = _tempLocalPosition;
					}
					weaponnextfield = weaponnormalFOV;
					nextField = normalFOV;
				}

			}
           
		 

           

			// An empty clip with no reserve disables firing and reloading and plays a dry-fire
			// sound while fire is held; otherwise it starts a reload automatically.
			if ((currentammo == 0 || currentammo <= 0)) {
				if ((ammo <= 0)) {
					canfire = false;
					canreload = false;
					if (FireInput) {
						AudioManager.Instance.PlaySFXIfNotPlaying ("dryfire", myTransform);
					}
				} else {
					canreload = true;
					reload ();
				}
			}

			if (!isreloading && canfire) {
				// The crosshair hides while the aim field of view is the target, since the scope
				// is used instead, and hides during reloads.
				if (weaponnextfield == weaponaimFOV) {
					inventory.ShowAim (false);
				} else {
					inventory.ShowAim (true);
				}
				if (FireInput) {
					fire ();
				}
			} else {
				inventory.ShowAim (false);
			}

			// Inputs latch for one frame only, so callers must set them again before every Update.
			FireInput = false;
			ReloadInput = false;
			ThrowGrenadeInput = false;
			AimInput = false;

		}

		public void doRetract ()
		{
			myanimation.Play (hideAnim.name);
		}

       
		/// <summary>
		/// Pushes damage, range, force, spread and projectile count into raycastfire, so later
		/// UpdateDamage values apply only when this runs again through doNormal or Start.
		/// </summary>
		void onstart ()
		{
			if (weaponfirer == null) {
				weaponfirer = rayfirer.GetComponent<raycastfire> ();
			}
			weaponfirer.Inaccuracy = inaccuracy;
			weaponfirer.damage = damage;
			weaponfirer.Range = range;
			weaponfirer.force = force;
			weaponfirer.projectilecount = projectilecount;
			if (inventory == null) {
				inventory = player.GetComponent<weaponselector> ();
			}
			inventory.InitCurrentWeaponAmmo (ammo);
			inventory.ShowAim (false);
			myanimation.Stop ();
			if (isreloading) {
				reload ();
			} else {
				AudioManager.Instance.PlaySFX (readySound, myTransform);
				myanimation.Play (readyAnim.name);
				canaim = true;
				canfire = true;
			}
		}

		public void fire ()
		{
			// A new shot can start only when no clip is playing, so the fire and bolt animation
			// lengths set the rate of fire.
			if (!myanimation.isPlaying) {
				Timing.RunCoroutine (setfire ());
			}
			if (currentammo <= 0) {
				reload ();
			}


		}

		public void reload ()
		{
			// Needs no clip playing, reloading allowed and no reload in progress; the inventory is
			// told first, then the coroutine runs.
			if (!myanimation.isPlaying && canreload && !isreloading) {
				inventory.ReloadWeapon ();
				Timing.RunCoroutine (setreload ());
			}
		}

		public void doNormal ()
		{
			onstart ();
		}

		IEnumerator<float> setfire ()
		{
			// With more than one round, the shot is followed by the bolt-cycle clip, a ready sound
			// and a shell spawned after shellejectdelay. The last round skips the bolt cycle.
			if (currentammo > 1) {
				flashthemuzzleMethod ();
				weaponfirer.fire ();
				AudioManager.Instance.PlaySFX (fireSound, myTransform);

				float randomZ = Random.Range (-0.05f, -0.01f);
				myanimation.Play (fireAnim.name);

				currentammo -= 1;
				inventory.CurrentAmmo = currentammo;

                yield return Timing.WaitForSeconds (myanimation [fireAnim.name].length);
                myanimation.Play (ejectshellAnim.name);
				AudioManager.Instance.PlaySFX (readySound, myTransform);
                Timing.RunCoroutine (ejectshell (shellejectdelay));
                yield return Timing.WaitForSeconds (myanimation [ejectshellAnim.name].length);
			} else if (currentammo <= 1) {
				if (currentammo <= 0) {
					reload ();
				}

				flashthemuzzleMethod ();
				weaponfirer.fire ();

				float randomZ = Random.Range (-0.05f, -0.01f);
				// Kicks the gun back by 0.01 to 0.05 units on local z for the final shot.
				_tempLocalPosition.z += Random.Range (-0.05f, -0.01f);
				myTransform.localPosition = _tempLocalPosition;

				AudioManager.Instance.PlaySFX (fireSound, myTransform);
				myanimation.Play (fireAnim.name);

				currentammo -= 1;
				inventory.CurrentAmmo = currentammo;
                yield return Timing.WaitForSeconds (myanimation [fireAnim.name].length);
			}
		}

		//eject shell starts here
		IEnumerator<float> ejectshell (float waitTime)
		{
			// Shells are spawned from the "Bullet" pool only on the instance with authority.
			if (HasAuthorityToUse) {
				yield return Timing.WaitForSeconds (waitTime);
				PoolManager.Pools ["Bullet"].Spawn (shell, shellPos.transform.position, shellPos.transform.rotation);
			}
		}

		IEnumerator<float> deactivateShell (float waitTime)
		{
			yield return Timing.WaitForSeconds (waitTime);
		}

        //eject shell ends here
        IEnumerator<float> setreload()
        {
			// Blocks weapon switching, climbing and aiming for the whole reload, then releases
			// them once the ejectshell clip finishes.
			inventory.CanSwitch = false;
			isreloading = true;

			AudioManager.Instance.PlaySFX (reloadSound, myTransform);
            myanimation.Play(reloadAnim.name);
            playercontrol.canclimb = false;
			int oldammo = currentammo;
            canaim = false;
			yield return Timing.WaitForSeconds (myanimation [reloadAnim.name].length * 0.5f);
			// Clamp with equal value and min yields the smaller of the rounds needed and the
			// reserve. With clip 20, 5 loaded and 8 in reserve: 15 needed, 8 added, giving 13
			// loaded and 0 left. With 100 in reserve: 15 added, giving 20 loaded and 85 left.
			int addition = Mathf.Clamp (clipSize - oldammo, clipSize - oldammo, ammo);
			// Rounds are transferred halfway through the reload clip; the second half and the
			// ejectshell clip follow.
			currentammo += addition;
			inventory.CurrentAmmo = currentammo;
			ammo -= addition;
			inventory.UpdateCurrentWeaponAmmo (ammo);
			yield return Timing.WaitForSeconds (myanimation [reloadAnim.name].length * 0.5f);
			AudioManager.Instance.PlaySFX (readySound, myTransform);
			myanimation.Play (ejectshellAnim.name);
			yield return Timing.WaitForSeconds (myanimation [ejectshellAnim.name].length);

            playercontrol.canclimb = true;
            isreloading = false;
            canaim = true;
			inventory.CanSwitch = true;
        }

		IEnumerator<float> flashthemuzzle ()
		{
			// Gives the flash a random roll, shows it for 0.05 s, then hides it.
			muzzle.transform.localEulerAngles  = new Vector3 (0f, 0f, Random.Range (0f, 360f));
			muzzle.gameObject.SetActive (true);
			yield return Timing.WaitForSeconds (0.05f);
			muzzle.gameObject.SetActive (false);
		}

		void flashthemuzzleMethod ()
		{
			
			// Applies a random roll and activates the flash without waiting or deactivating it
			// here.
			_tempMuzzleRotation.z = Random.Range (0f, 360f);
			muzzle.transform.localEulerAngles = _tempMuzzleRotation;
			muzzle.gameObject.SetActive (true);
		}

		IEnumerator<float> setThrowGrenade ()
		{
			// Retracts the gun and triggers the thrower via the "throwstuff" message, then
			// restores aiming after a fixed 0.5 s.
			retract = true;
			grenadethrower.gameObject.SetActive (true);
			grenadethrower.gameObject.SendMessage ("throwstuff");
			yield return Timing.WaitForSeconds (0.5f);
			retract = false;
			canaim = true;

			grenadethrower.gameObject.SetActive (false);
		}

		void pickAmmo (int inventoryAmmo)
		{
			// Replaces the reserve with the inventory's count instead of adding to it.
			ammo = inventoryAmmo;
			inventory.UpdateCurrentWeaponAmmo (ammo);
		}

		public void ThrowGrenade ()
		{
			// Update has already stamped lastGrenade before this runs.
			inventory.ThrowGrenade ();//throw grenade
			Timing.RunCoroutine (setThrowGrenade ());
		}

		public bool HasAuthorityToUse {
			get;
			set;
		}

		/// <summary>
		/// Update and shell spawning both do nothing unless this flag is true.
		/// </summary>
		public void SetPlayerAuthorityStatus (bool isLocal)
		{
			HasAuthorityToUse = isLocal;
		}

		public void InitializePlayerAuthority ()
		{
			HasAuthorityToUse = true;
		}

		public void UpdateDamage (float damageReceived)
		{
			damage = damageReceived;
		}

		public void UpdateClipSize (int clipSizeReceived)
		{
			// Changes the full-clip check in Update and the reload cap in setreload.
			clipSize = clipSizeReceived;
		}

		public void SetReferences (List<Component> references)
		{
			// The list is read by position, so components must come in exactly this order; a wrong
			// type raises an InvalidCastException.
			myanimation = (Animation)references [0];
			shellPos = (Transform)references [1];
			muzzle = (Transform)references [2];
			scope = (MeshRenderer)references [3];
			scopeCamera = (Camera)references [4];
		}


	}
}
