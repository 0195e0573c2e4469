/*
 * Drives a third-person sniper rifle for the player who owns it. Each frame, Update reads one-shot
 * input flags, picks the aim or hip spread and FOV targets, and starts fire, reload or grenade
 * coroutines that MovementEffects.Timing runs. Firing and reloading are gated by two things: the
 * chest layer (index 1) of the character Animator and the weapon's legacy Animation. A new shot or
 * reload cannot start while either one is still playing. Clip and reserve counts live here and are
 * copied into the weaponselector inventory after every change. SetReferences must supply the
 * Animation before Start runs, because Start and the coroutines use it without a null check.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
	/// <summary>
	/// The weapon player.
	/// </summary>
	public class sniperThirdPerson : MonobehaviorBase, IWeaponFunctions
	{
		/// <summary>
		/// The normalposition.
		/// </summary>
		public Vector3 normalposition;
		/// <summary>
		/// The aimposition.
		/// </summary>
		public Vector3 aimposition;
		/// <summary>
		/// The retract position.
		/// </summary>
		public Vector3 retractPos;

		/// <summary>
		/// The fov aim.
		/// </summary>
		public float aimFOV=45f;
		/// <summary>
		/// The fov normal.
		/// </summary>
		public float normalFOV=65f;
		/// <summary>
		/// The weaponnormalfov.
		/// </summary>
		public float weaponnormalFOV=32f;
		/// <summary>
		/// The weaponaimfov.
		/// </summary>
		public float weaponaimFOV=20f;
		/// <summary>
		/// How much to fast to get there.
		/// </summary>
		public float speed;
		/// <summary>
		/// The sound of the fire.
		/// </summary>
		public string fireSound;
		/// <summary>
		/// The ready sound.
		/// </summary>
		public string readySound;
		/// <summary>
		/// The reload sound.
		/// </summary>
		public string reloadSound;
		/// <summary>
		/// The fire animation.
		/// </summary>
		public AnimationClip fireAnim;
		/// <summary>
		/// The reload animation.
		/// </summary>
		public AnimationClip reloadAnim;
		/// <summary>
		/// The ready animation.
		/// </summary>
		public AnimationClip readyAnim;
		/// <summary>
		/// The eject shell animation.
		/// </summary>
		public AnimationClip ejectshellAnim;
		/// <summary>
		/// The hide animation.
		/// </summary>
		public AnimationClip hideAnim;
		/// <summary>
		/// The ammo to reload.
		/// </summary>
		public int ammoToReload=20;
		/// <summary>
		/// The shell.
		/// </summary>
		public GameObject shell;
		/// <summary>
		/// The shell position.
		/// </summary>
		public Transform shellPos;
		/// <summary>
		/// The shellejectdelay.
		/// </summary>
		public float shellejectdelay;
		/// <summary>
		/// The muzzle.
		/// </summary>
		public Transform muzzle;
		/// <summary>
		/// The projectilecount.
		/// </summary>
		public int projectilecount=1;
		/// <summary>
		/// The inaccuracy.
		/// </summary>
		public float inaccuracy=0.02f;
		/// <summary>
		/// The spread normal.
		/// </summary>
		public float spreadNormal=0.08f;
		/// <summary>
		/// The spread aim.
		/// </summary>
		public float spreadAim=0.02f;
		/// <summary>
		/// The force.
		/// </summary>
		public float force=500f;
		/// <summary>
		/// The damage.
		/// </summary>
		public float damage=50f;
		/// <summary>
		/// The range.
		/// </summary>
		public float range=100f;
		/// <summary>
		/// The weaponcamera.
		/// </summary>
		public Camera weaponcamera;
		/// <summary>
		/// The recoil camera.
		/// </summary>
		public Transform recoilCamera;
		/// <summary>
		/// The smoothdamping.
		/// </summary>
		public float smoothdamping=2f;
		/// <summary>
		/// The recoil.
		/// </summary>
		public float recoil=5f;
		/// <summary>
		/// The fire animation speed.
		/// </summary>
		public float fireAnimSpeed = 1.1f;
		/// <summary>
		/// The eject shell wait time.Time after which fire anim starts again since eject shell anim is not played
		/// </summary>
		public float ejectShellWaitTime = 0.3f;
		/// <summary>
		/// The ammo.
		/// </summary>
		public int ammo=200;
		/// <summary>
		/// The currentammo.
		/// </summary>
		public int currentammo=20;	
		/// <summary>
		/// The size of the clip.
		/// </summary>
		public int clipSize=20;
		/// <summary>
		/// The grenadethrower.
		/// </summary>
		public Transform grenadethrower;
		/// <summary>
		/// The runningX rotation while running.
		/// </summary>
		public float runXrotation=20f;
		/// <summary>
		/// The runningY rotation while running.
		/// </summary>
		public float runYrotation=0f;
		/// <summary>
		/// The running position.
		/// </summary>
		public Vector3 runposition=Vector3.zero;
		/// <summary>
		/// The nextField.
		/// </summary>
		private float nextField;
		/// <summary>
		/// The weaponnext field.
		/// </summary>
		private float weaponnextfield;
		/// <summary>
		/// The rayfirer.
		/// </summary>
		public Transform rayfirer;
		
		/// <summary>
		/// The wanted rotation while running.
		/// </summary>
		private Vector3 wantedrotation;
		/// <summary>
		/// The can aim.
		/// </summary>
		private bool canaim=true;
		/// <summary>
		/// The can fire.
		/// </summary>
		private bool canfire=true;
		/// <summary>
		/// The can reload
		/// </summary>
		private bool canreload = true;
		/// <summary>
		/// The retract.
		/// </summary>
		private bool retract;
		/// <summary>
		/// The isreloading.
		/// </summary>
		private bool isreloading;
		/// <summary>
		/// The player.
		/// </summary>
		public Transform player;
		/// <summary>
		/// The weapon fire.
		/// </summary>
		private raycastfire weaponfirer;
		/// <summary>
		/// The player controller
		/// </summary>
		private playercontroller playercontrol;
		/// <summary>
		/// The inventory.
		/// </summary>
		private weaponselector inventory;
		/// <summary>
		/// The third person animation controller.
		/// </summary>
		private ThirdPersonAnimationController thirdPersonAnimationController;
		/// <summary>
		/// The starting local rotation.
		/// </summary>
		private Vector3 startingLocalRotation;
		/// <summary>
		/// The weaponcameracontroller.
		/// </summary>
		private camerarotate cameracontroller;
		/// <summary>
		/// The myanimation.
		/// </summary>
		private Animation myanimation;

		/// <summary>
		/// Gun clip transform that needs to be moved during scripted weapon reload animations in third person
		/// </summary>
		public Transform gunClipTransform;

		/// <summary>
		/// The default gun clip transform.
		/// </summary>
		public Transform defaultGunClipTransform;

		/// <summary>
		/// The gun clip position set time after reload starts.
		/// </summary>
		public float gunClipPositionSetTimeAfterReload;

		/// <summary>
		/// The gun clip position reset time after reload starts.
		/// </summary>
		public float gunClipPositionResetTimeAfterReload;

		/// <summary>
		/// The reload local position of gun clip.
		/// </summary>
		public Vector3 reloadLocalPositionOfGunClip;

		/// <summary>
		/// The fire animation state speed.
		/// </summary>
		public float fireAnimationStateSpeed=1;

		/// <summary>
		/// The reload animation state speed.
		/// </summary>
		public float reloadAnimationStateSpeed=1;

		/// <summary>
		/// The this is used to compensate speed set in animator
		/// </summary>
		public float thirdPersonAnimationSpeedCompensator=0.1f;

		/// <summary>
		/// The check if gun fire reload is playable.
		/// </summary>
		public bool isGunFireReloadAnimationsPlayable=true;

		/// <summary>
		/// The can fire
		/// </summary>
		private bool canFire = true;

		/// <summary>
		/// The trooper fire hash.
		/// </summary>
		private int trooperFireHash = Animator.StringToHash ("ChestLayer.trooperFire");
		/// <summary>
		/// The trooper reload hash.
		/// </summary>
		private int trooperReloadHash = Animator.StringToHash("ChestLayer.trooperReload");

		/// <summary>
		/// The current animation state info.
		/// </summary>
		private AnimatorStateInfo _currentAnimtionStateInfo;

		/// <summary>
		/// The gunclip starting local position.
		/// </summary>
		private Vector3 gunclipStartingLocalPosition;

		#region Pooling Variables
		/// <summary>
		/// Reused for every muzzle flash so the random roll can be written without building a new
		/// Vector3 each shot; only its z component is ever changed.
		/// </summary>
		private Vector3 _tempMuzzleRotation = Constants.vector3Zero;
		#endregion

		/// <summary>
		/// The four input flags are one-shot. The caller sets them before Update, and Update clears
		/// all four at its end, so a flag set once acts for a single frame only.
		/// </summary>
		public bool FireInput { get; set; }
		public bool ReloadInput { get; set; }
		public bool ThrowGrenadeInput { get; set; }
		public bool AimInput { get; set; }

		#region Awake, OnEnable and Start
		/// <summary>
		/// Awake this instance.
		/// </summary>
		private void Awake()
		{
			// Hands the starting clip and reserve counts to the shared weapon properties and
			// registers this object as the weapon's function set.
			WeaponCommonProperties commonProperties = GetComponent<WeaponCommonProperties>();
			commonProperties.SetAmmoCount(currentammo, ammo);
			commonProperties.RegisterWeaponFunctions(this, false);
			// Every pose target starts as the pose the weapon has in the prefab, so the aim,
			// retract and run positions all equal the normal position until something else sets
			// them.
			startingLocalRotation = myTransform.localEulerAngles;
			normalposition = myTransform.localPosition;
			aimposition = normalposition;
			retractPos = normalposition;
			runposition = normalposition;
			// Both normal FOV targets are overwritten from the recoil camera, so their inspector
			// values are replaced at Awake. aimFOV and weaponaimFOV keep their own values.
			normalFOV = recoilCamera.GetComponent<Camera>().fieldOfView;
			weaponnormalFOV = recoilCamera.GetComponent<Camera>().fieldOfView;

			// Without an explicit player, the hierarchy root is taken as the player. Its
			// playercontroller is read here and its weaponselector in onstart.
			if (player == null) {
				player = myTransform.root;
			}

			thirdPersonAnimationController = GetComponentInParent<ThirdPersonAnimationController>();
			weaponfirer=rayfirer.GetComponent<raycastfire>();
			playercontrol=player.GetComponent<playercontroller>();
			cameracontroller=recoilCamera.GetComponent<camerarotate>();
		}

		/// <summary>
		/// Detaches UpdateAmmoCount from the ammoCountUpdated event so the shared properties stop
		/// calling into this destroyed weapon.
		/// </summary>
		void OnDestroy(){
			if (GetComponent<WeaponCommonProperties> () != null) {
				GetComponent<WeaponCommonProperties>().ammoCountUpdated -= UpdateAmmoCount;
			}
		}

		/// <summary>
		/// Callback for counts pushed from WeaponCommonProperties. It overwrites both counts as
		/// given, with no comparison against clipSize.
		/// </summary>
		public void UpdateAmmoCount(int currentAmmo, int totalAmmo){
			currentammo = currentAmmo;
			ammo = totalAmmo;
		}

		/// <summary>
		/// Sets the runtime animator controller.
		/// </summary>
		private void SetRuntimeAnimatorController()
		{
			if (thirdPersonAnimationController != null) {
				thirdPersonAnimationController.SetDefaultRuntimeAnimatorController ();
			}
		}

		/// <summary>
		/// Raises the enable event.
		/// </summary>
		void OnEnable()
		{
			// Runs on every enable, and before Start on the first one. It restores the default
			// animator controller, the rest rotation and the clip meshes so a weapon switched back
			// in starts from a known pose.
			SetRuntimeAnimatorController();
			// Reset rotation to starting since we will play fire anim
			myTransform.localEulerAngles = startingLocalRotation;

			// Reset gun clip transform active status to false
			if (gunClipTransform != null) {
				gunClipTransform.gameObject.SetActive (false);
			}

			// Reset default gun clip transform active status to true
			if (defaultGunClipTransform != null) {
				defaultGunClipTransform.gameObject.SetActive (true);
			}

			// Set animation
			if (myanimation != null) {
				// Setting normalizedTime to 1 and sampling puts the rifle straight into the fire
				// clip's final pose without playing the motion.
				myanimation.Play (fireAnim.name);
				myanimation [fireAnim.name].normalizedTime = 1f;
				// Sample to show recoil animation with time as 0
				myanimation.Sample();
			}
		}

		/// <summary>
		/// Raises the disable event.
		/// </summary>
		void OnDisable()
		{
			// Reset gun clip transform active status to false
			if (gunClipTransform != null) {
				gunClipTransform.gameObject.SetActive (false);
			}

			// Reset default gun clip transform active status to false
			defaultGunClipTransform.gameObject.SetActive (false);

			if (thirdPersonAnimationController != null) {
				// Set animator animation speed to default for future animations
				thirdPersonAnimationController.animator.SetFloat (Constants.ReloadAnimationSpeedId, 1f);
				thirdPersonAnimationController.animator.SetFloat (Constants.FireAnimationSpeedId, 1f);
			}
		}

		/// <summary>
		/// This function is only called once start
		/// </summary>
		private void Start(){
			// Store local position of gun clip
			if (gunClipTransform != null) {
				// Saved once so ResetGunClipPosition can return the movable clip here after a
				// reload moved it to reloadLocalPositionOfGunClip.
				gunclipStartingLocalPosition = gunClipTransform.localPosition;	
			}

			// The view starts at the normal FOV targets. Then any clip is stopped and the shared
			// ready logic in onstart runs.
			nextField=normalFOV;
			weaponnextfield=weaponnormalFOV;
			myanimation.Stop ();
			onstart();
		}
		#endregion

		#region Update
		/// <summary>
		/// Update this instance.
		/// </summary>
		void Update()
		{
			// Copies without authority skip all input handling; only direct calls to the public
			// fire and reload methods act on them.
			if (!HasAuthorityToUse) {
				return;
			}

			// A manual reload needs a clip that is not full and some reserve ammo; for example,
			// with 20 of 20 rounds the key is ignored.
			if (ReloadInput && currentammo != clipSize && ammo > 0) {
				reload();
			}

			// A one-second cooldown since the last throw, timed in level time and stored on the
			// shared weaponselector rather than on this weapon.
			if (ThrowGrenadeInput && inventory.grenade > 0 && Time.timeSinceLevelLoad>inventory.lastGrenade+1){
				inventory.lastGrenade=Time.timeSinceLevelLoad;
				ThrowGrenade();
			}

			// While a grenade throw holds the weapon retracted, fire and aim are blocked and both
			// views go back to the normal FOV.
			if (retract) {
				canfire=false;
				canaim=false;
				weaponnextfield=weaponnormalFOV;
				nextField=normalFOV;
				
			} else {
				// canfire is switched back on every frame outside a throw; the empty-weapon check
				// below may clear it again in the same frame.
				canfire=true;
				wantedrotation = startingLocalRotation;
				// Aiming switches the spread and both FOV targets to their aim values for this
				// frame; otherwise the normal values are used.
				if (AimInput && canaim) {
					inaccuracy=spreadAim;
					weaponnextfield=weaponaimFOV;
					nextField=aimFOV;
				} else {
					inaccuracy=spreadNormal;
					weaponnextfield=weaponnormalFOV;
					nextField=normalFOV;
				}
			}

			// Player cannot fire if he doesnt not have ammo in clip and he has no ammo
			if (currentammo == 0 || currentammo <= 0) {
				// If clip is empty and we also have no ammo then do not fire ever
				if (ammo <= 0) {
					// With an empty clip and no reserve, the weapon is locked: fire and reload are
					// refused. Each fire press only plays the dry-fire sound, and only if it is
					// not already playing.
					canfire=false;
					
					canreload = false;
					if (FireInput) {
						AudioManager.Instance.PlaySFXIfNotPlaying( "dryfire", myTransform, 100f);
					}

				} else {
					// If clip is completely empty then reload
					canreload = true;
					// An empty clip with reserve left reloads automatically. Reload's own guard on
					// isreloading and animator state keeps repeated per-frame calls from starting
					// it twice.
					reload();
				}
			}
			
			if (!isreloading && canfire) {
				// The crosshair is hidden while the aim FOV is the target (scoped view) and shown
				// otherwise. It is always hidden while reloading or blocked.
				if (weaponnextfield == weaponaimFOV) {
					inventory.ShowAim(false);
				} else {
					inventory.ShowAim(true);
				}
				if (FireInput) {
					fire ();
				}
			} 
			else {
				inventory.ShowAim(false);
			}

			FireInput = ReloadInput = ThrowGrenadeInput = AimInput = false;
		}
		#endregion

		#region Misc methods
		/// <summary>
		/// Dos the retract.
		/// </summary>
		public void doRetract()
		{
		}

		private void onstart()
		{
			// Shared by Start and doNormal. It pushes this rifle's stats into the raycastfire,
			// registers the reserve with the inventory, then either calls reload or plays the
			// ready sound and unlocks aim and fire.
			if (weaponfirer == null)
			{
				weaponfirer=rayfirer.GetComponent<raycastfire>();
			}
			weaponfirer.Inaccuracy=inaccuracy;
			weaponfirer.damage=damage;
			weaponfirer.Range=range;
			weaponfirer.force=force;
			weaponfirer.projectilecount=projectilecount;
			if (inventory == null)
			{
			   inventory=player.GetComponent<weaponselector>();	
			}
			inventory.InitCurrentWeaponAmmo(ammo);
			inventory.ShowAim(false);
			myanimation.Stop();
			if (isreloading)
			{
				reload();
			} 
			else 
			{
				AudioManager.Instance.PlaySFX(readySound, myTransform, 100f);
				canaim=true;
				canfire=true;
			}
		}
		#endregion

		#region Fire/Reload methods
		/// <summary>
		/// Fire this instance.
		/// </summary>
		public void fire()
		{
			// If current animation is fire or reload or legacy animation is playing return
			_currentAnimtionStateInfo = thirdPersonAnimationController.animator.GetCurrentAnimatorStateInfo(1);
			// By operator precedence this is (not in the fire state AND not in the reload state
			// AND the legacy Animation is idle) OR no authority. Copies without authority
			// therefore skip the animation gate.
			if (_currentAnimtionStateInfo.fullPathHash != trooperFireHash &&
				_currentAnimtionStateInfo.fullPathHash != trooperReloadHash &&
				!myanimation.isPlaying ||
				!HasAuthorityToUse)
			{
				// On the owning instance, an empty clip turns a fire press into a reload.
				if(currentammo<=0 && HasAuthorityToUse)
				{
					reload();
					return;
				}

				// The shot, sound, animation and ammo change all happen in setfire, whose canFire
				// flag also stops overlapping shots.
				MovementEffects.Timing.RunCoroutine(setfire());
			}
		}

		/// <summary>
		/// Reload this instance.
		/// </summary>
		public void reload()
		{
			_currentAnimtionStateInfo = thirdPersonAnimationController.animator.GetCurrentAnimatorStateInfo(1);
			// Same precedence as fire. It starts when the chest layer is neither firing nor
			// reloading, reloading is allowed and none is running; on a copy without authority it
			// starts unconditionally.
			if(_currentAnimtionStateInfo.fullPathHash != trooperFireHash &&
				_currentAnimtionStateInfo.fullPathHash != trooperReloadHash &&
				canreload &&
				!isreloading ||
				!HasAuthorityToUse)
			{
				inventory.ReloadWeapon();
				// Waits half the reload clip length, stretched by the same speed factor as
				// setreload. For example, a 2 s clip at speed 0.8 gives 2 × 0.5 × (1 + 0.2) = 1.2
				// s.
				MovementEffects.Timing.RunCoroutine(deactivateShell( myanimation [reloadAnim.name].length * 0.5f / reloadAnimationStateSpeed));
				MovementEffects.Timing.RunCoroutine(setreload());
			}
		}

		/// <summary>
		/// Sets the gun clip position to custom position.
		/// </summary>
		private void SetGunClipPosition()
		{
			// Disable default gun clip
			defaultGunClipTransform.gameObject.SetActive (false);

			// Enable gun clip and set position to custom local position
			if (gunClipTransform != null) {
				// Swaps the default clip mesh for the movable one and places it at the reload
				// pose; setreload schedules this with Invoke.
				gunClipTransform.gameObject.SetActive (true);
				gunClipTransform.localPosition = reloadLocalPositionOfGunClip;
			}
		}

		/// <summary>
		/// Resets the gun clip position to starting local position.
		/// </summary>
		private void ResetGunClipPosition()
		{
			// Enable default gun clip
			defaultGunClipTransform.gameObject.SetActive (true);

			// Disable gun clip and set position to default starting local position
			if (gunClipTransform != null) {
				// Inverse of SetGunClipPosition. It restores the saved start position so the next
				// reload begins from the same place.
				gunClipTransform.gameObject.SetActive (false);
				gunClipTransform.localPosition = gunclipStartingLocalPosition;
			}
		}

		/// <summary>
		/// Dos the normal.
		/// </summary>
		public void doNormal()
		{
			// Re-runs the ready logic, which re-applies damage, range and spread to the
			// raycastfire and the reserve count to the inventory.
			onstart();
		}

		/// <summary>
		/// Sets the fire.
		/// </summary>
		/// <returns>The fire.</returns>
		private IEnumerator<float> setfire()
		{
			// canFire (capital F) is a separate flag from Update's canfire. Here it stops a second
			// shot until ejectshell sets it back 0.5 s after the shell spawns.
			if (currentammo > 1 && canFire) {
				canFire = false;
				flashthemuzzleMethod();
				weaponfirer.fire ();
				AudioManager.Instance.PlaySFX ( fireSound, myTransform, 100f);
				float randomZ = Random.Range (-0.05f, -0.01f);
				cameracontroller.dorecoil (recoil);
				// The legacy clip and the Animator's fire state share one speed, with the
				// Animator's reduced by thirdPersonAnimationSpeedCompensator. For example, 1 × 1.1
				// gives 1.1 for the clip and 1.0 in the Animator.
				myanimation [fireAnim.name].speed = fireAnimationStateSpeed * fireAnimSpeed;
				myanimation.Play (fireAnim.name);

				if (thirdPersonAnimationController != null) {
					thirdPersonAnimationController.animator.SetFloat (Constants.FireAnimationSpeedId, fireAnimationStateSpeed * fireAnimSpeed - thirdPersonAnimationSpeedCompensator);
					thirdPersonAnimationController.SetTrigger ("Fire");
				}
				// Ammo drops after the shot, and the inventory's copy is updated at once so both
				// counts match.
				currentammo--;
				
				inventory.CurrentAmmo = currentammo;
				AudioManager.Instance.PlaySFX ( readySound, myTransform, 100f);
				// Wait half time of the fire animation before ejecting shell
				yield return MovementEffects.Timing.WaitForSeconds (myanimation [fireAnim.name].length * 0.45f * (1 + (1 - fireAnimationStateSpeed * fireAnimSpeed)));
				MovementEffects.Timing.RunCoroutine(ejectshell (shellejectdelay));
				yield return MovementEffects.Timing.WaitForSeconds (ejectShellWaitTime);
			} else if (currentammo <= 1 && canFire) {
				// On the last round, no shell is ejected and no ready sound plays. canFire returns
				// only after the whole fire clip, scaled the same way; for example, 1 s at speed
				// 1.1 gives 0.9 s.
				canFire = false;
				if (currentammo <= 0) {
					reload ();
					yield return 0;
					canFire = true;
					yield break;
				}
				flashthemuzzleMethod();
				weaponfirer.fire ();
				float randomZ = Random.Range (-0.05f, -0.01f);
				cameracontroller.dorecoil (recoil);
				AudioManager.Instance.PlaySFX ( fireSound, myTransform, 100f);
				myanimation [fireAnim.name].speed = fireAnimationStateSpeed * fireAnimSpeed;
				myanimation.Play (fireAnim.name);

				if (thirdPersonAnimationController != null) {
					thirdPersonAnimationController.animator.SetFloat (Constants.FireAnimationSpeedId, fireAnimationStateSpeed * fireAnimSpeed - thirdPersonAnimationSpeedCompensator);
					thirdPersonAnimationController.SetTrigger ("Fire");
				}
				currentammo--;

				inventory.CurrentAmmo = currentammo;
				yield return MovementEffects.Timing.WaitForSeconds (myanimation [fireAnim.name].length * 1 * (1 + (1 - fireAnimationStateSpeed * fireAnimSpeed)));
				canFire = true;
			}
		}
		
		/// <summary>
		/// Ejects the shell.
		/// </summary>
		/// <returns>The shell.</returns>
		private IEnumerator<float> ejectshell(float waitTime)
		{
			// Only the owning instance spawns a shell from the "Bullet" pool after the delay.
			// Every instance still waits 0.5 s more, then allows firing again.
			if (HasAuthorityToUse) {
				yield return MovementEffects.Timing.WaitForSeconds (waitTime);
				PathologicalGames.PoolManager.Pools ["Bullet"].Spawn (this.shell, shellPos.transform.position, shellPos.transform.rotation);
			}
			yield return MovementEffects.Timing.WaitForSeconds(0.5f);
			canFire = true;
		}


		/// <summary>
		/// Deactivates the shell.
		/// </summary>
		/// <returns>The shell.</returns>
		private IEnumerator<float> deactivateShell(float waitTime)
		{	
			// Wait for half the reload time
			yield return MovementEffects.Timing.WaitForSeconds (waitTime);
		}

		/// <summary>
		/// Sets the reload.
		/// </summary>
		/// <returns>The reload.</returns>
		private IEnumerator<float> setreload()
		{			
			// For the whole reload, weapon switching, climbing and aiming are locked; all are
			// released together at the end.
			inventory.CanSwitch=false;
			isreloading=true;

			// Set reload sound
			AudioManager.Instance.PlaySFX (reloadSound, myTransform, 100f);

			// Set gun reload animation
			myanimation [reloadAnim.name].speed = reloadAnimationStateSpeed;
			myanimation.Play (reloadAnim.name);
			// The clip mesh swap is scheduled only when an animator controller exists. Both delays
			// count from the start of the reload, so the reset time has to exceed the set time for
			// the clip to end up back in place.
			if (thirdPersonAnimationController != null) {
				thirdPersonAnimationController.animator.SetFloat (Constants.ReloadAnimationSpeedId, reloadAnimationStateSpeed - thirdPersonAnimationSpeedCompensator);
				thirdPersonAnimationController.SetTrigger ("Reload");

				// Set gun clip to custom position after some seconds based on reload animation and set time
				Invoke("SetGunClipPosition", gunClipPositionSetTimeAfterReload);
				// Reset gun clip to default position after some seconds based on reload animation and set time
				Invoke("ResetGunClipPosition", gunClipPositionResetTimeAfterReload);
			}

			playercontrol.canclimb=false;
			int oldammo=currentammo;
			canaim=false;
			// Wait half the reload time till ammo is refilled
			yield return MovementEffects.Timing.WaitForSeconds (myanimation [reloadAnim.name].length * 0.5f / reloadAnimationStateSpeed);
			// Mathf.Clamp with the value equal to its minimum only ever caps it at ammo, so this
			// adds the missing rounds limited by the reserve. For example, clip 20, 5 left and
			// reserve 8 gives min(15, 8) = 8.
			int addition=Mathf.Clamp(clipSize-oldammo,clipSize-oldammo,ammo);
			currentammo+=addition;
			inventory.CurrentAmmo=currentammo;
			// The reserve shrinks by exactly what went into the clip, and both new counts are sent
			// to the inventory.
			ammo-=addition;
			inventory.UpdateCurrentWeaponAmmo(ammo);
			// Wait for another half the reload time till weapon loading is done, arm is up and body is normal
			yield return MovementEffects.Timing.WaitForSeconds (myanimation [reloadAnim.name].length * 0.5f / reloadAnimationStateSpeed);
			AudioManager.Instance.PlaySFX ( readySound, myTransform, 100f);
			// After the second half and the ready sound, a further ejectShellWaitTime passes
			// before the locks are released.
			yield return MovementEffects.Timing.WaitForSeconds(ejectShellWaitTime);
			playercontrol.canclimb=true;
			isreloading=false;
			canaim=true;
			inventory.CanSwitch=true;
		}

		/// <summary>
		/// Flashthemuzzle.
		/// </summary>
		/// <returns>The flashthemuzzle.</returns>
		private IEnumerator<float> flashthemuzzle()
		{
			// Coroutine form of the flash: a random roll, shown for 0.05 s, then hidden.
			muzzle.transform.localEulerAngles=new Vector3(0,0,Random.Range(0f,360f));
			muzzle.gameObject.SetActive (true);
			yield return MovementEffects.Timing.WaitForSeconds( 0.05f);
			muzzle.gameObject.SetActive (false);
		}

		/// <summary>
		/// Flashthemuzzle Normal Method.
		/// </summary>
		private void flashthemuzzleMethod()
		{
			// A random roll from 0 to 360 degrees about Z makes consecutive flashes look
			// different.
			_tempMuzzleRotation.z = Random.Range(0f,360f);
			muzzle.transform.localEulerAngles=_tempMuzzleRotation;
			muzzle.gameObject.SetActive (true);
		}

		/// <summary>
		/// Sets the throw grenade.
		/// </summary>
		/// <returns>The throw grenade.</returns>
		private IEnumerator<float> setThrowGrenade()
		{
			// retract blocks fire and aim in Update for the 0.5 s that the thrower object stays
			// active.
			retract=true;
			grenadethrower.gameObject.SetActive (true);
			if (thirdPersonAnimationController != null) {
				thirdPersonAnimationController.SetTrigger ("GT");
			}
			// SendMessage is called without SendMessageOptions, so the thrower needs a throwstuff
			// receiver or Unity logs an error.
			grenadethrower.gameObject.SendMessage ("throwstuff");

			yield return MovementEffects.Timing.WaitForSeconds( 0.5f);
			retract=false;
			canaim=true;
			grenadethrower.gameObject.SetActive (false);
		}
		#endregion

		#region Ammo update
		/// <summary>
		/// Picks the ammo.
		/// </summary>
		/// <param name="inventoryAmmo">Inventory ammo.</param>
		private void pickAmmo(int inventoryAmmo)
		{
			// Replaces the reserve with the inventory's figure rather than adding to it.
			ammo=inventoryAmmo;
			inventory.UpdateCurrentWeaponAmmo(ammo);
		}
		#endregion

		#region Messaging
		/// <summary>
		/// Throws the grenade.
		/// </summary>
		public void ThrowGrenade()
		{
			inventory.ThrowGrenade();
			MovementEffects.Timing.RunCoroutine(setThrowGrenade());
		}
		#endregion

		#region Network player specific properties
		/// <summary>
		/// False marks a copy of another player's rifle: Update ignores input, and fire and reload
		/// skip their animation gates.
		/// </summary>
		public bool HasAuthorityToUse { get; set; }

		/// <summary>
		/// Sets the gun status to local or network, based on whether the isLocal flag is true or false respectively
		/// \param isLocal
		///     True if gun is local, false if gun is network
		/// </summary>
		public void SetPlayerAuthorityStatus(bool isLocal)
		{
			HasAuthorityToUse = isLocal;
		}

		public void InitializePlayerAuthority()
		{
			HasAuthorityToUse = true;
		}

		/// <summary>
		/// Stored only; the raycastfire receives the new damage on the next onstart, and clipSize
		/// is used by the next reload check and refill.
		/// </summary>
		public void UpdateDamage(float damageReceived)
		{
			damage = damageReceived;
		}

		public void UpdateClipSize (int clipSizeReceived)
		{
			clipSize = clipSizeReceived;
		}

		public void SetReferences(List<Component> references)
		{
			// Expects a fixed layout: index 0 is the legacy Animation, index 1 is the default clip
			// Transform, and the last entry's object is reparented under gunClipTransform with
			// local position and rotation zeroed rather than keeping its world pose.
			myanimation = (Animation) references [0];
			defaultGunClipTransform = (Transform)references [1];
			GameObject referenceGameObject = references [references.Count - 1].gameObject;
			referenceGameObject.transform.SetParent (gunClipTransform, false);
			referenceGameObject.transform.localPosition = Constants.vector3Zero;
			referenceGameObject.transform.localRotation = Constants.quaternionIdentity;
		}
		#endregion
	}
}
