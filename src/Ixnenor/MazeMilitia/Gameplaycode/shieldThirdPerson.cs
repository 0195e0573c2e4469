/*
 * Drives a third-person shield weapon that fires hitscan shots, guards with a shield, reloads and
 * throws grenades. Each frame, Update reads the one-frame input flags and clears them at the end.
 * It then derives the guard and fire state and calls fire, reload, doguard or ThrowGrenade. Most
 * actions only start when animator layer 1 is in the aim state. Copies without authority skip
 * Update and are driven from outside through TriggerMethod and the public calls. Enabling the
 * weapon swaps in the shield animator controller and disabling restores the saved one.
 */
namespace Ixnenor.MazeMilitia.Gameplaycode
{
	using MovementEffects;
	using PathologicalGames;
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// Script for the shield weapon.
	/// </summary>
	public class shieldThirdPerson : MonobehaviorBase, IWeaponFunctions
	{

		public Vector3 normalposition;	
		public Vector3 retractPos;	//OnRetract, the position of the weapon
		public float normalFOV = 65;	//Normal Field of View
		public float weaponnormalFOV = 32;	//Normal Field of View of the weapon
		private float nextField;		//Next field of view
		private float weaponnextfield;	//Next field of view
		public float speed = 1;
		public int projectilecount = 1;	//projectiles shot per bullet
		float inaccuracy = 0.02f;		//deviation
		public float spreadNormal = 0.08f;
		public float spreadAim = 0.02f;
		public float force = 500; //force pushed to the enemy hitted by the bullet
		public float damage = 50f;	//damage per bullet
		public float range = 100f;	//range per bullet
		public string fireSound;	//sounds
		public string readySound;	//ready to fire sound
		public string reloadSound;	//reload sounds
		public float smoothdamping = 2;	//recoil damping for smoothness fire animation
		public float recoil = 5f;	//how strong the recoil
		public int ammo = 200;		//total ammo amount
		public int currentammo = 20;	//current ammo per weapon
		public int clipSize = 20;		//clipSize
		public AnimationClip fireAnim;	
		public AnimationClip reloadAnim;
		public AnimationClip readyAnim;
		public AnimationClip guardAnim;
		public AnimationClip unguardAnim;
		public AnimationClip hideAnim;
		public float fireAnimSpeed = 1.1f; //speed control animation of firing
		public GameObject shell;	//bullet shells used in this weapon, usually just bullet shells
		public Transform shellPos;    //the position where bullet shells spawn
		public float shellejectdelay;    //the delay for the bullet shells spawn
		public Transform muzzle;    //muzzle
		private bool canaim = true;    //aim variable
		public Camera weaponcamera;    //aiming camera (just for aiming, not to render dual camera)
		public Transform recoilCamera;    //the camera that has recoil animation component attached, in this case main camera
		public float runXrotation = 20;     //player running X rotation
		public float runYrotation;      //player running Y rotation
		public Vector3 runposition = Vector3.zero;    //player weapon position while running
		Vector3 wantedrotation;    //rotation wanted for rotation transition script
		bool retract;    //retract variable
		bool isreloading = false;    //is weapon reloading
		public Transform grenadethrower;    //the grenade thrower weapon that will be activated
		public Transform rayfirer;    //perspective point of the weapon fire
		public Transform player;    //player game object     
		private bool canfire = true;    //can the weapon fire, only handled by this script
		private bool canreload = true;    //can the weapon reload, only handled by this script
		private bool isguarding = false;		//is the weapon guarding
		/// <summary>
		/// Update compares this with isguarding so that Guard or UnGuard runs only on the frame the
		/// state changes.
		/// </summary>
		private bool lastguarding = false;	//guarding state of the previous frame
		raycastfire weaponfirer;	//raycastfire unity script
		playercontroller playercontrol;	//playercontroller unity script
		weaponselector inventory;		//weaponselector unity script
		Animation myanimation;	//animation component
		private ThirdPersonAnimationController thirdPersonAnimationController;
		private readonly int trooperFireHash = Animator.StringToHash("ChestLayer.trooperFire");
		private readonly int trooperReloadHash = Animator.StringToHash("ChestLayer.trooperReload");
		private readonly int trooperAimHash = Animator.StringToHash("ChestLayer.trooperAim");
		public RuntimeAnimatorController defaultRuntimeAnimatorController;
		public RuntimeAnimatorController shieldAnimatorController;
		Vector3 startingLocalRotation;
		public Transform shieldInLeftHand;
		private readonly int trooperShieldGuardHash = Animator.StringToHash("ChestLayer.shieldGuard");
		public float unShieldAnimationTime = 1f;	//time to unshield, to wait to show aiming
		
		/// <summary>
		/// Reused buffer for the muzzle rotation: only its z component is rewritten on each shot.
		/// </summary>
		private Vector3 _tempMuzzleRotation = Constants.vector3Zero;
		private AnimatorStateInfo _currentAnimatorStateInfo;
		public Transform spineAimTransform;
		private IKTargetSetter ikTargetSetter;
		/// <summary>
		/// Set by setThrowGrenade and cleared only in OnEnable; while it is set, OnDisable does not
		/// restore the default animator controller.
		/// </summary>
		private bool _isGrenadeThrowing;

		/// <summary>
		/// Is the weapon aiming.
		/// </summary>
		public bool Canaim
		{
			get { return canaim; }
			// Turning aim off switches the IK to the spine aim transform at once. Turning it back
			// on restores the default IK only after 0.5 seconds.
			set
			{
				canaim = value;
				if (thirdPersonAnimationController != null)
				{
					if (canaim)
					{
						this.InvokeAction(ResetIkParams, 0.5f);
					}
					else
					{
						ChangeIkParameters();
					}
				}
			}
		}

		public bool FireInput { get; set; }

		public bool ReloadInput { get; set; }

		public bool ThrowGrenadeInput { get; set; }

		public bool AimInput { get; set; }

		private void ChangeIkParameters()
		{
			// Offset aim axis used while aim is off, such as during a reload.
			ikTargetSetter.AssignAimAxis(new Vector3(0.7f, -0.4f, 1f));
			ikTargetSetter.SetAimTransform(spineAimTransform);
		}

		private void ResetIkParams()
		{
			ikTargetSetter.AssignAimAxis(Constants.vector3Forward);
			ikTargetSetter.SetAimIKParameters();
		}

		void Awake()
		{

			// Registers this weapon with WeaponCommonProperties and subscribes TriggerMethod, so
			// "Shield" and "UnShield" state changes reach Guard and UnGuard.
			var weaponCommonProperties = GetComponent<WeaponCommonProperties>();
			weaponCommonProperties.SetAmmoCount(currentammo, ammo);
			weaponCommonProperties.Damage = damage;
			weaponCommonProperties.RegisterWeaponFunctions(this, false);
			weaponCommonProperties.stateChangeTrigger += TriggerMethod;
			ikTargetSetter = GetComponent<IKTargetSetter>();
			// The retract and run positions default to the resting local position, and both
			// field-of-view values are taken from the recoil camera, replacing the values set in
			// the inspector.
			this.normalposition = this.myTransform.localPosition;
			this.retractPos = this.normalposition;
			this.runposition = this.normalposition;
			this.normalFOV = this.recoilCamera.GetComponent<Camera>().fieldOfView;
			this.weaponnormalFOV = this.recoilCamera.GetComponent<Camera>().fieldOfView;
			if (this.player == null)
			{
				this.player = this.myTransform.root;
			}
			this.thirdPersonAnimationController = GetComponentInParent<ThirdPersonAnimationController>();
			this.weaponfirer = this.rayfirer.GetComponent<raycastfire>();
			this.playercontrol = this.player.GetComponent<playercontroller>();
		}

		void OnDestroy()
		{
			if (GetComponent<WeaponCommonProperties>() != null)
			{
				GetComponent<WeaponCommonProperties>().ammoCountUpdated -= UpdateAmmoCount;
			}
		}

		/// <summary>
		/// Ammo values pushed from outside overwrite the clip and reserve counts directly, with no
		/// clamping.
		/// </summary>
		public void UpdateAmmoCount(int currentAmmo, int totalAmmo)
		{
			this.currentammo = currentAmmo;
			this.ammo = totalAmmo;
		}

		void Start()
		{
			// Caches the resting rotation and makes lastguarding match isguarding, so the first
			// Update does not see a guard change.
			startingLocalRotation = myTransform.localEulerAngles;
			this.lastguarding = isguarding;
			this.nextField = this.normalFOV;
			this.weaponnextfield = this.weaponnormalFOV;
			this.onstart();
		}

		private void GetDefaultRunTimeAnimatorController()
		{
			// Saves the controller in use before the shield controller replaces it, so OnDisable
			// can restore it.
			defaultRuntimeAnimatorController = thirdPersonAnimationController.overrideController;
		}

		private void OnEnable()
		{
			// Both guard flags reset to false, so a re-enabled weapon starts unguarded and the
			// next aim input counts as a change.
			lastguarding = false;
			isguarding = false;
			shieldInLeftHand.gameObject.SetActive(true);
			if (_isGrenadeThrowing)
			{
				_isGrenadeThrowing = false;
			}
			// The controller swap waits 0.05 seconds. Until then Guard sees the wrong controller
			// and cancels any guard request.
			this.InvokeAction(ChangeAnimation, .05f);
		}

		private void ChangeAnimation()
		{
			if (thirdPersonAnimationController != null)
			{
				var willChangeAnimation = thirdPersonAnimationController.animator.runtimeAnimatorController
					!= shieldAnimatorController;
				// Only swaps when the shield controller is not already active. Without this check,
				// a second enable would save the shield controller itself as the default.
				if (willChangeAnimation)
				{
					GetDefaultRunTimeAnimatorController();
					thirdPersonAnimationController.SetRuntimeAnimatorController(shieldAnimatorController);
				}
			}
		}

		private void OnDisable()
		{
			shieldInLeftHand.gameObject.SetActive(false);
			this.TriggerUnGuardAnimation();
			// During a grenade throw the shield controller is left in place.
			if (thirdPersonAnimationController != null && !_isGrenadeThrowing) 
			{
				thirdPersonAnimationController.SetRuntimeAnimatorController(defaultRuntimeAnimatorController);
			}
		}

		void Update()
		{
			
			// Only the owning copy reads input here.
			if (!HasAuthorityToUse)
			{
				return;
			}
			// Reload only when the clip is not full and the reserve holds ammo. Example: a clip of
			// 20 with 20 rounds never reloads on input.
			if (ReloadInput && this.currentammo != this.clipSize && this.ammo > 0)
			{
				reload();
			}
			this.weaponfirer.Inaccuracy = this.inaccuracy;
			// Grenades need stock and at least one second since the last throw recorded in the
			// inventory.
			if (ThrowGrenadeInput && this.inventory.grenade > 0 && Time.timeSinceLevelLoad > this.inventory.lastGrenade + 1f)
			{
				inventory.lastGrenade = Time.timeSinceLevelLoad;
				this.ThrowGrenade();
			}
			// While retracted for a grenade throw, firing, aiming and guarding are all off.
			if (this.retract)
			{
				this.canfire = false;
				this.canaim = false;
				this.weaponnextfield = this.weaponnormalFOV;
				this.nextField = this.normalFOV;
				this.isguarding = false;
			}
			else
			{
				this.wantedrotation = Constants.vector3Zero;
				
				// Holding aim raises the shield, and a raised shield cannot fire.
				if (this.AimInput)
				{
					this.isguarding = true;
					this.canfire = false;
				}
				else
				{
					this.isguarding = false;
					this.canfire = true;
				}
				this.inaccuracy = this.spreadNormal;
				this.weaponnextfield = this.weaponnormalFOV;
				this.nextField = this.normalFOV;
				
			}

			if (isguarding != lastguarding)
			{
				this.doguard();
			}

			// With an empty clip, an empty reserve locks firing and reloading and plays a dry-fire
			// sound; otherwise a reload starts on its own.
			if (this.currentammo == 0 || this.currentammo <= 0)
			{
				if (this.ammo <= 0)
				{
					this.canfire = false;
					this.canreload = false;
					if (FireInput)
					{
						AudioManager.Instance.PlaySFX("dryfire", myTransform, 100f);
					}
				}
				else
				{
					this.canreload = true;
					this.reload();
				}
			}

			// The crosshair shows only when not reloading and able to fire.
			if (!this.isreloading && this.canfire)
			{
				if (isguarding)
				{
					inventory.ShowAim(false);
				}
				else
				{
					inventory.ShowAim(true);
				}

				if (FireInput)
				{
					this.fire();
				}
			}
			else
			{
				inventory.ShowAim(false);
			}
			// Stored even when doguard ignored the change during a reload, so that change is not
			// retried once the reload ends.
			this.lastguarding = isguarding;
			// Inputs last one frame and must be set again each frame by the caller.
			FireInput = false;
			ReloadInput = false;
			ThrowGrenadeInput = false;
			AimInput = false;
		}

		public void doRetract()
		{
		}

		/// <summary>
		/// Pushes this weapon's stats into the raycast firer and syncs the inventory ammo. It
		/// resumes a pending reload if one was in progress, or else plays the ready sound and
		/// enables aim and fire.
		/// </summary>
		void onstart()
		{
			if (this.weaponfirer == null)
			{
				this.weaponfirer = this.rayfirer.GetComponent<raycastfire>();
			}
			this.weaponfirer.Inaccuracy = this.inaccuracy;
			this.weaponfirer.damage = this.damage;
			this.weaponfirer.Range = this.range;
			this.weaponfirer.force = this.force;
			this.weaponfirer.projectilecount = this.projectilecount;
			if (this.inventory == null)
			{
				this.inventory = this.player.GetComponent<weaponselector>();
			}
			this.inventory.InitCurrentWeaponAmmo(ammo);
			this.inventory.ShowAim(false);
			if (this.isreloading)
			{
				this.reload();
			}
			else
			{
				AudioManager.Instance.PlaySFX(this.readySound, myTransform, 100f);
				this.canaim = true;
				this.canfire = true;
				this.inventory.ShowAim(true);
			}
		}

		/// <summary>
		/// Launchs fire action.
		/// </summary>
		public void fire()
		{
			// Reads animator layer 1 so a shot only starts from the aim state. Non-authority
			// copies skip this check and replay the shot as given.
			_currentAnimatorStateInfo =
				thirdPersonAnimationController.animator.GetCurrentAnimatorStateInfo(1);
			if (_currentAnimatorStateInfo.fullPathHash == trooperAimHash || !HasAuthorityToUse)
			{
				// Only the owning copy turns an empty-clip shot into a reload.
				if (this.currentammo <= 0 && HasAuthorityToUse)
				{
					this.reload();
					return;
				}
				float reorient = UnityEngine.Random.Range(-0.05f, -0.01f);
				this.flashthemuzzleMethod();
				this.weaponfirer.fire();
				AudioManager.Instance.PlaySFX(this.fireSound, myTransform, 100f);
				this.myanimation[this.fireAnim.name].speed = this.fireAnimSpeed;
				this.myanimation.Play(this.fireAnim.name);
				if (thirdPersonAnimationController != null)
				{
					thirdPersonAnimationController.SetTrigger("Fire");
				}
				// Each shot uses one round, and the new count is pushed to the inventory display.
				this.currentammo--;
				this.inventory.CurrentAmmo = this.currentammo;
				this.ejectshellMethod();
			}
		}

		/// <summary>
		/// Launchs the reload action.
		/// </summary>
		public void reload()
		{
			_currentAnimatorStateInfo =
				thirdPersonAnimationController.animator.GetCurrentAnimatorStateInfo(1);
			if (_currentAnimatorStateInfo.fullPathHash == trooperAimHash || !HasAuthorityToUse)
			{
				// canreload and isreloading stop a second reload coroutine from starting while one
				// is running. Non-authority copies skip this check.
				if ((this.canreload && !this.isreloading) || !HasAuthorityToUse)
				{
					this.inventory.ReloadWeapon();
					// The coroutine runs for the length of the reload animation. It moves the ammo
					// halfway through that time.
					Timing.RunCoroutine(this.setreload(this.myanimation[this.reloadAnim.name].length));
					AudioManager.Instance.PlaySFX(this.reloadSound, myTransform, 100f);
					if (thirdPersonAnimationController != null)
					{
						thirdPersonAnimationController.SetTrigger("Reload");
					}
					this.myanimation.Play(this.reloadAnim.name);
				}
			}
		}

		public void doNormal()
		{
			this.onstart();
		}

		/// <summary>
		/// Pooled shell spawn with a delay, plus a push and spin applied to the shell's rigidbody.
		/// </summary>
		IEnumerator<float> ejectshell(float waitTime)
		{
			yield return Timing.WaitForSeconds(waitTime);
			GameObject shellInstance =
				PoolManager.Pools["Bullet"].Spawn(this.shell, this.shellPos.transform.position, this.shellPos.transform.rotation)
					.gameObject;
			shellInstance.GetComponent<Rigidbody>().AddRelativeForce(30, 80, 0);
			shellInstance.GetComponent<Rigidbody>().AddRelativeTorque(500, 20, 800);
		}

		IEnumerator<float> deactivateShell(float waitTime)
		{
			yield return Timing.WaitForSeconds(waitTime);
		}

		private void ejectshellMethod()
		{
			// Only the owning copy spawns shells, from the "Bullet" pool at shellPos.
			if (HasAuthorityToUse)
			{
				PoolManager.Pools["Bullet"].Spawn(this.shell, this.shellPos.transform.position, this.shellPos.transform.rotation);
			}
		}

		IEnumerator<float> setreload(float waitTime)
		{
			// Climbing and weapon switching are locked for the whole reload. Setting Canaim to
			// false moves the IK to the spine aim.
			playercontrol.canclimb = false;
			inventory.CanSwitch = false;
			int oldammo = currentammo;
			this.isreloading = true;
			this.Canaim = false;

			yield return Timing.WaitForSeconds(waitTime * 0.5f);

			// Because the value equals the minimum, the result is the smaller of the missing
			// rounds and the reserve. Example: clip 20, 5 loaded, 8 in reserve gives 8, leaving 13
			// loaded and 0 in reserve.
			var addition = Mathf.Clamp(clipSize - oldammo, clipSize - oldammo, ammo);

			currentammo += addition;
			inventory.CurrentAmmo = currentammo;
			ammo -= addition;
			inventory.UpdateCurrentWeaponAmmo(ammo);

			yield return Timing.WaitForSeconds(waitTime * 0.5f);

			this.isreloading = false;
			this.Canaim = true;
			inventory.CanSwitch = true;
			playercontrol.canclimb = true;
		}

		IEnumerator<float> flashthemuzzle()
		{
			// Random roll of 0 to 360 degrees so consecutive flashes look different.
			this.muzzle.transform.localEulerAngles = new Vector3(0, 0, Random.Range(0f, 360f));
			this.muzzle.gameObject.SetActive(true);
			yield return Timing.WaitForSeconds(0.05f);
			this.muzzle.gameObject.SetActive(false);
		}

		private void flashthemuzzleMethod()
		{
			// Gives each shot's muzzle flash a random roll of 0 to 360 degrees before showing it.
			this._tempMuzzleRotation.z = Random.Range(0f, 360f);
			this.muzzle.transform.localEulerAngles = _tempMuzzleRotation;
			this.muzzle.gameObject.SetActive(true);

		}

		IEnumerator<float> setThrowGrenade()
		{
			// Setting retract makes Update block firing and guarding for the 0.5 second throw, and
			// the shield is hidden until the throw ends.
			this.retract = true;
			this.grenadethrower.gameObject.SetActive(true);
			_isGrenadeThrowing = true;
			if (thirdPersonAnimationController != null)
			{
				thirdPersonAnimationController.SetTrigger("GT");
			}
			// The throw itself is started by whatever handles "throwstuff" on the grenade thrower
			// object.
			this.grenadethrower.gameObject.SendMessage("throwstuff");

			shieldInLeftHand.gameObject.SetActive(false);
			
			yield return Timing.WaitForSeconds(0.5f);
			this.shieldInLeftHand.gameObject.SetActive(true);
			this.retract = false;
			this.canaim = true;
			this.grenadethrower.gameObject.SetActive(false);
		}

		void pickAmmo(int inventoryAmmo)
		{
			// Replaces the reserve count with the inventory's value and echoes it back.
			this.ammo = inventoryAmmo;
			this.inventory.UpdateCurrentWeaponAmmo(ammo);
		}

		void doguard()
		{
			if (isguarding)
			{
				// Guard changes are ignored while reloading.
				if (!isreloading)
				{
					Guard();
				}
			}
			else
			{
				if (!isreloading)
				{
					UnGuard();
				}
			}
		}

		void UnGuard()
		{
			_currentAnimatorStateInfo =
				thirdPersonAnimationController.animator.GetCurrentAnimatorStateInfo(1);
			// Lowering only happens from the shield-guard animator state. Owners also broadcast
			// "UnShield" so other copies follow through TriggerMethod.
			if (_currentAnimatorStateInfo.fullPathHash == trooperShieldGuardHash || !HasAuthorityToUse)
			{
				if (HasAuthorityToUse)
				{
					inventory.StateChangeTrigger("UnShield");
				}
				TriggerUnGuardAnimation();
			}
		}


		private void TriggerGuardAnimation()
		{
			if (thirdPersonAnimationController != null)
			{
				thirdPersonAnimationController.SetTrigger("Shield");
			}
			// Shifts the IK aim axis while the shield is raised.
			ikTargetSetter.AssignAimAxis(new Vector3(-0.8f, -0.8f, 1f));
		}

		private void TriggerUnGuardAnimation()
		{
			if (thirdPersonAnimationController != null)
			{
				thirdPersonAnimationController.SetTrigger("Unshield");
			}
			// Restores the forward aim axis. OnDisable also calls this, so a disabled weapon never
			// leaves the shield IK pose active.
			ikTargetSetter.AssignAimAxis(Constants.vector3Forward);

		}

		void Guard()
		{
			// Before the shield controller is in place, for example during the 0.05 second delay
			// after enabling, the request is dropped. isguarding goes back to false so the next
			// frame's aim input counts as a new change.
			if (thirdPersonAnimationController.animator.runtimeAnimatorController != shieldAnimatorController)
			{
				isguarding = false;
				return;
			}
			_currentAnimatorStateInfo =
				thirdPersonAnimationController.animator.GetCurrentAnimatorStateInfo(1);
			// Raising only happens from the aim state, and owners broadcast "Shield" so other
			// copies follow.
			if (_currentAnimatorStateInfo.fullPathHash == trooperAimHash || !HasAuthorityToUse)
			{
				TriggerGuardAnimation();
				if (HasAuthorityToUse)
				{
					inventory.StateChangeTrigger("Shield");
				}
			}
		}

		public void ThrowGrenade()
		{
			inventory.ThrowGrenade();
			Timing.RunCoroutine(this.setThrowGrenade());
		}

		/// <summary>
		/// Entry point for state changes received from WeaponCommonProperties. Any other trigger
		/// string is ignored.
		/// </summary>
		public void TriggerMethod(string trigger)
		{
			if (trigger.Equals("Shield"))
			{
				Guard();
			}
			else if (trigger.Equals("UnShield"))
			{
				UnGuard();
			}
		}

		#region IWeaponFunctions
		/// <summary>
		/// When false, Update does nothing. The animator state checks in fire, reload, Guard and
		/// UnGuard are then bypassed so remote actions replay as they arrive.
		/// </summary>
		public bool HasAuthorityToUse { get; set; }

		public void SetPlayerAuthorityStatus(bool isLocal)
		{
			HasAuthorityToUse = isLocal;
		}

		public void InitializePlayerAuthority()
		{
			HasAuthorityToUse = true;
		}

		public void UpdateDamage(float damageReceived)
		{
			damage = damageReceived;
		}

		public void UpdateClipSize(int clipSizeReceived)
		{
			clipSize = clipSizeReceived;
		}

		public void SetReferences(List<Component> references)
		{
			// Expects the Animation component first and the shield model last. The last item is
			// parented to the left-hand anchor with an identity local pose.
			myanimation = (Animation)references[0];
			var component = references[references.Count - 1].transform;
			component.SetParent(shieldInLeftHand, false);
			component.localPosition = Constants.vector3Zero;
			component.localRotation = Constants.quaternionIdentity;
			component.localScale = Constants.vector3One;
		}

		#endregion
	}
}
