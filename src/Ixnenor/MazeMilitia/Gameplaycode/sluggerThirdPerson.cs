/*
 * Third-person weapon component that turns one-frame input flags into shots, reloads and grenade
 * throws, driving both a legacy Animation and the parent's Animator. Awake registers it with
 * WeaponCommonProperties and reads the camera FOV. SetReferences must supply the Animation before
 * Start, because Start calls Stop on it. Update runs only with authority: it picks the spread,
 * auto-reloads an empty clip, fires, and clears the inputs. Ammo moves from the reserve (ammo) to
 * the clip (currentammo) inside the setreload coroutine, and both are mirrored to the
 * weaponselector inventory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MovementEffects;
using PathologicalGames;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class sluggerThirdPerson : MonobehaviorBase, IWeaponFunctionsExtended, IWeaponFunctions
    {
	/// <summary>
	/// When false, Update returns at once, and fire and reload skip their Animator-state check.
	/// </summary>
	public bool HasAuthorityToUse { get; set; }
	/// <summary>
	/// The input flags are cleared at the end of each Update that passes the authority check, so a
	/// press acts for one frame only.
	/// </summary>
	public bool FireInput { get; set; }
	public bool ReloadInput { get; set; }
	public bool ThrowGrenadeInput { get; set; }
	public bool AimInput { get; set; }
	
	/// <summary>
	/// Awake overwrites normalposition, aimposition, retractPos and runposition with the current
	/// local position, so their Inspector values do not last.
	/// </summary>
	public Vector3 normalposition;
	
	public Vector3 aimposition;

	public Vector3 retractPos;

	public string fireSound;

	public string readySound;

	public string reloadSound;

	public Transform projectile;

	public Transform projectilePos;

	public GameObject shell;

	public Transform shellPos;

	public float shellejectdelay;

	public float aimFOV = 45f;

	/// <summary>
	/// Awake overwrites this value and weaponnormalFOV with recoilCamera's field of view.
	/// </summary>
	public float normalFOV = 65f;

	public float weaponnormalFOV = 32f;

	public float weaponaimFOV = 20f;

	public float speed = 1f;

	public float smoothdamping = 2f;

	public float recoil = 5f;

	public float fireAnimSpeed = 1.1f;

	public int ammo = 200;

	public int currentammo = 20;

	public int clipSize = 20;
	
	/// <summary>
	/// Copied to the firer's projectilecount in onstart.
	/// </summary>
	public int projectileCount = 12;

	/// <summary>
	/// Pushed to the firer every frame; Update sets it to spreadAim or spreadNormal, but leaves it
	/// unchanged while retracted.
	/// </summary>
	public float inaccuracy = 0.02f;

	public float spreadAim = 0.02f;

	public float spreadNormal = 0.03f;

	public AnimationClip fireAnim;

	public AnimationClip reloadAnim;

	public AnimationClip readyAnim;

	public AnimationClip hideAnim;

	public Transform muzzle;

	public Camera weaponcamera;

	public Transform recoilCamera;

	public float runYrotation = 0f;

	public float runXrotation = 20f;

	public Vector3 runposition = Vector3.zero;

	/// <summary>
	/// Delays in seconds for the two Invokes that reload schedules: the first shows the loose clip
	/// at reloadLocalPositionOfGunClip, the second puts it back.
	/// </summary>
	public float gunClipPositionSetTimeAfterReload;
	public float gunClipPositionResetTimeAfterReload;
	public Vector3 reloadLocalPositionOfGunClip;
	
	/// <summary>
	/// Target FOVs that Update chooses; the crosshair check compares weaponnextfield against
	/// weaponaimFOV.
	/// </summary>
	private float nextField = 0f;

	private float weaponnextfield = 0f;

	private Vector3 wantedrotation;

	/// <summary>
	/// True during a grenade throw; Update then blocks firing and aiming.
	/// </summary>
	private bool retract;

	/// <summary>
	/// True for the whole setreload coroutine; it blocks a second reload and hides the crosshair.
	/// </summary>
	private bool isreloading;

	private bool canaim = true;

	private bool canfire = true;

	private bool canreload = true;

	public Transform grenadethrower;

	private raycastfire _weaponFirer;

	private playercontroller playercontrol;

	private weaponselector inventory;

	private Animation myanimation;

	private ThirdPersonAnimationController thirdPersonAnimationController;

	public Transform player;

	public float damage = 0f;

	private Vector3 startingLocalRotaion;

	private AnimatorStateInfo _currentAnimtionStateInfo = new AnimatorStateInfo();

	/// <summary>
	/// Full-path hashes of the Animator layer-1 states that fire and reload test, so neither starts
	/// while one of these states is playing.
	/// </summary>
	private int trooperFireHash = Animator.StringToHash("ChestLayer.trooperFire");
	private int trooperReloadHash = Animator.StringToHash("ChestLayer.trooperReload");

	public float fireAnimationStateSpeed = 1f;

	public float reloadAnimationStateSpeed = 1f;

	/**This adjusts animation bleding when speed is 1 it becomes difficult to blend*/
	public float thirdPersonAnimationSpeedCompensator = 0.1f;

	/// <summary>
	/// Reused on every shot; only z is randomised.
	/// </summary>
	private Vector3 _tempMuzzleRotation = Constants.vector3Zero;

	
	public Transform gunClipTransform;

	public Transform defaultGunClipTransform;

	/// <summary>
	/// Captured in Start so ResetGunClipPosition can restore the clip.
	/// </summary>
	private Vector3 gunclipStartingLocalPosition;

	private void Awake()
	{
		var weaponProperties = GetComponent<WeaponCommonProperties>();
		weaponProperties.SetAmmoCount(currentammo,ammo);
		// From here on, ammo changes made through WeaponCommonProperties overwrite currentammo and
		// ammo via UpdateAmmoCount.
		weaponProperties.ammoCountUpdated += UpdateAmmoCount;
		weaponProperties.Damage = damage;
		weaponProperties.RegisterWeaponFunctions(this, false);

		normalposition = myTransform.localPosition;
		aimposition = normalposition;
		retractPos = normalposition;
		runposition = normalposition;
		normalFOV = recoilCamera.GetComponent<Camera>().fieldOfView;
		weaponnormalFOV = recoilCamera.GetComponent<Camera>().fieldOfView;
		// Falls back to the hierarchy root when no player is assigned.
		if (player == null)
		{
			player = myTransform.root;
		}
		thirdPersonAnimationController = GetComponentInParent<ThirdPersonAnimationController>();

		playercontrol = player.GetComponent<playercontroller>();
		
		// The raycastfire firer must sit on the weapon camera's parent.
		_weaponFirer = weaponcamera.transform.parent.GetComponent<raycastfire>();
	}

	private void OnDestroy()
	{
		if (GetComponent<WeaponCommonProperties>()!=null)
		{
			GetComponent<WeaponCommonProperties>().ammoCountUpdated -= UpdateAmmoCount;
		}
	}

	public void UpdateAmmoCount(int currentAmmo, int totalAmmo)
	{
		currentammo = currentAmmo;
		ammo = totalAmmo;
	}
	void SetRuntimeAnimatorController()
	{
		if (thirdPersonAnimationController != null)
		{
			thirdPersonAnimationController.SetDefaultRuntimeAnimatorController();
		}
	}
	/// <summary>
	/// Shows the default clip and hides the loose one; if the Animation is already set, samples the
	/// fire clip at its end so the model rests in the after-shot pose.
	/// </summary>
	private void OnEnable()
	{
		SetRuntimeAnimatorController();
		if (defaultGunClipTransform != null)
			defaultGunClipTransform.gameObject.SetActive(true);
		if (gunClipTransform != null)
			gunClipTransform.gameObject.SetActive(false);
		if(myanimation!=null)
		{
			myanimation.Play(fireAnim.name);
			myanimation[this.fireAnim.name].normalizedTime = 1f;
			myanimation.Sample();
		}
	}
	/// <summary>
	/// Puts the shared Animator's fire and reload speed parameters back to 1 so they do not keep
	/// this weapon's values.
	/// </summary>
	private void OnDisable()
	{
		defaultGunClipTransform.gameObject.SetActive(false);
		if (gunClipTransform != null)
			gunClipTransform.gameObject.SetActive(false);
		if (thirdPersonAnimationController != null)
		{
			//Reseting animation speeds
			thirdPersonAnimationController.animator.SetFloat(Constants.FireAnimationSpeedId, 1f);
			thirdPersonAnimationController.animator.SetFloat(Constants.ReloadAnimationSpeedId, 1f);
		}
	}

	private void Start()
	{
		if (gunClipTransform != null)
			gunclipStartingLocalPosition = gunClipTransform.localPosition;
		startingLocalRotaion = myTransform.localEulerAngles;
		nextField = normalFOV;
		weaponnextfield = weaponnormalFOV;
		myanimation.Stop();
		onstart();
	}

	private void Update()
	{
		if (!HasAuthorityToUse)
		{
			return;
		}

		// A manual reload needs a clip that is not full and some reserve, so a full 20/20 clip
		// ignores the input.
		if (ReloadInput && currentammo != clipSize && ammo > 0)
		{
			reload();
		}
		_weaponFirer.inaccuracy =  inaccuracy;
		// Allows at most one grenade per second of level time; the timestamp lives on the
		// inventory.
		if (ThrowGrenadeInput && inventory.grenade > 0 && Time.timeSinceLevelLoad > inventory.lastGrenade + 1f)
		{
			inventory.lastGrenade = Time.timeSinceLevelLoad;
			ThrowGrenade();
		}
		if (retract)
		{
			canfire = false;
			canaim = false;
			weaponnextfield = weaponnormalFOV;
			nextField = normalFOV;
		}
		else
		{
			canfire = true;
			wantedrotation = startingLocalRotaion;
			if (AimInput && canaim)
			{
				inaccuracy = spreadAim;
				weaponnextfield = weaponaimFOV;
				nextField = aimFOV;
			}
			else
			{
				inaccuracy = spreadNormal;
				weaponnextfield = weaponnormalFOV;
				nextField = normalFOV;
			}
		}
		
		// With an empty clip and no reserve, firing and reloading are disabled and fire input only
		// plays a dry-fire sound; with reserve left, a reload starts on its own.
		if (currentammo == 0 || currentammo <= 0)
		{
			if (ammo <= 0)
			{
				canfire = false;
				canreload = false;
				//Show Dryfire
				if (FireInput == true)
				{
					AudioManager.Instance.PlaySFX("dryfire", myTransform, 100f);
				}
			}
			else
			{
				canreload = true;
				reload();
			}
		}
		
		// The crosshair is hidden while aiming (the weapon FOV target equals the aim FOV), while
		// reloading, or when firing is blocked.
		if (isreloading != true && canfire == true)
		{
			if (weaponnextfield == weaponaimFOV)
			{
				inventory.ShowAim(false);
			}
			else
			{
				inventory.ShowAim(true);
			}
			if (FireInput)
			{
				fire();
			}
		}
		else
		{
			inventory.ShowAim(false);
		}

		FireInput = false;
		ReloadInput = false;
		ThrowGrenadeInput = false;
		AimInput = false;
	}

	public void doRetract()
	{
	}

	/// <summary>
	/// Runs from Start and doNormal. It finds the inventory lazily, pushes projectileCount and the
	/// reserve, then either calls reload or plays the ready sound and enables aiming and firing.
	/// </summary>
	private void onstart()
	{
		if (inventory == null)
		{
			inventory = player.GetComponent<weaponselector>();
		}
		
		_weaponFirer.projectilecount = projectileCount;
		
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
			canaim = true;
			canfire = true;
		}
	}

	/// <summary>
	/// Spawns a projectile from the "Bullet" pool at projectilePos. It needs a rocket component,
	/// which gets this root as owner plus the weapon id and damage from WeaponCommonProperties.
	/// </summary>
	private void FireProjectile()
	{
		GameObject projectileInstance = PoolManager.Pools["Bullet"].Spawn(this.projectile, this.projectilePos.transform.position, this.projectilePos.transform.rotation).gameObject;
		var weaponCommonInit = projectileInstance.GetComponent<rocket>();
		weaponCommonInit.owner = myTransform.root.gameObject;
		var playerWeaponProperties = GetComponent<WeaponCommonProperties>();
		weaponCommonInit.sourceWeaponId = playerWeaponProperties.weaponId;
		weaponCommonInit.damage = playerWeaponProperties.Damage;
	}

	/// <summary>
	/// Proceeds only if Animator layer 1 is in neither the fire nor the reload state; copies
	/// without authority skip that check. With authority and an empty clip it reloads instead of
	/// shooting. The Animator speed is the legacy speed minus the compensator: 1 × 1.1 − 0.1 = 1.0.
	/// </summary>
	public void fire()
	{
		_currentAnimtionStateInfo = thirdPersonAnimationController.animator.GetCurrentAnimatorStateInfo(1);
		
		if (_currentAnimtionStateInfo.fullPathHash != trooperFireHash && _currentAnimtionStateInfo.fullPathHash != trooperReloadHash || !HasAuthorityToUse)
		{
			if (currentammo <= 0 && HasAuthorityToUse)
			{
				reload();
				return;
			}
			var randomRotation = UnityEngine.Random.Range(-0.05f, -0.01f);
			_weaponFirer.fire();
			flashthemuzzleMethod();
			ejectshellMethod();
			AudioManager.Instance.PlaySFX(fireSound, myTransform, 100f);
			AudioManager.Instance.PlaySFX("slugImpact", myTransform, 100f);
			myanimation[fireAnim.name].speed = fireAnimationStateSpeed * fireAnimSpeed;
			myanimation.Play(fireAnim.name);

			if (thirdPersonAnimationController != null)
			{
				thirdPersonAnimationController.animator.SetFloat(Constants.FireAnimationSpeedId, fireAnimationStateSpeed * fireAnimSpeed - thirdPersonAnimationSpeedCompensator);
				thirdPersonAnimationController.SetTrigger("Fire");
			}

			currentammo--;
			inventory.CurrentAmmo = currentammo;
		}
	}

        /// <summary>
        /// Uses the same layer-1 gating as fire, plus canreload and no reload in progress. The
        /// coroutine waits clip length ÷ reloadAnimationStateSpeed, so a 2 s clip at speed 2 takes
        /// 1 s. The clip-swap Invokes are scheduled only when an Animator controller exists.
        /// </summary>
        public void reload()
	{
		_currentAnimtionStateInfo = thirdPersonAnimationController.animator.GetCurrentAnimatorStateInfo(1);
		if (_currentAnimtionStateInfo.fullPathHash != trooperFireHash && _currentAnimtionStateInfo.fullPathHash != trooperReloadHash || !HasAuthorityToUse)
			if (canreload && isreloading != true)
			{
				inventory.ReloadWeapon(); //increase rld counter
				Timing.RunCoroutine(setreload(myanimation[reloadAnim.name].length / reloadAnimationStateSpeed));
				AudioManager.Instance.PlaySFX(reloadSound, myTransform, 100f);
				myanimation[reloadAnim.name].speed = reloadAnimationStateSpeed;
				myanimation.Play(reloadAnim.name);

				if (thirdPersonAnimationController != null)
				{
					thirdPersonAnimationController.animator.SetFloat(Constants.ReloadAnimationSpeedId, reloadAnimationStateSpeed - thirdPersonAnimationSpeedCompensator);
					thirdPersonAnimationController.SetTrigger("Reload");	
					Invoke("SetGunClipPosition",gunClipPositionSetTimeAfterReload);
					Invoke("ResetGunClipPosition",gunClipPositionResetTimeAfterReload);
				}
			}
	}

	/// <summary>
	/// Hides the default clip and shows the loose clip at its reload position.
	/// </summary>
	private void SetGunClipPosition()
	{
		defaultGunClipTransform.gameObject.SetActive(false);
		if (gunClipTransform != null)
		{
			gunClipTransform.gameObject.SetActive(true);
			gunClipTransform.localPosition = reloadLocalPositionOfGunClip;
		}
	}
	/// <summary>
	/// Undoes SetGunClipPosition and returns the loose clip to its starting position.
	/// </summary>
	private void ResetGunClipPosition()
	{
		defaultGunClipTransform.gameObject.SetActive(true);
		if (gunClipTransform != null)
		{
			gunClipTransform.gameObject.SetActive(false);
			gunClipTransform.localPosition = gunclipStartingLocalPosition;
		}
	}
	public void doNormal()
	{
		onstart();              
	}

	/// <summary>
	/// Locks climbing and weapon switching for waitTime and blocks aiming, then moves ammo at the
	/// halfway point.
	/// </summary>
	private IEnumerator<float> setreload(float waitTime)
	{
		playercontrol.canclimb = false;
		inventory.CanSwitch = false;
		int oldammo = currentammo;
		isreloading = true;
		canaim = false;
		yield return Timing.WaitForSeconds(waitTime * 0.5f);
		// Clamp(x, x, ammo) yields the smaller of the shortfall and the reserve. For example, clip
		// 20, 5 left and 8 in reserve: addition is 8, giving clip 13 and reserve 0.
		int addition = Mathf.Clamp(clipSize - oldammo, clipSize - oldammo, ammo);
		currentammo += addition;
		inventory.CurrentAmmo = currentammo;
		ammo -= addition;
		inventory.UpdateCurrentWeaponAmmo(ammo);
		yield return Timing.WaitForSeconds(waitTime * 0.5f);
		isreloading = false;
		canaim = true;
		inventory.CanSwitch = true;
		playercontrol.canclimb = true;
	}

	/// <summary>
	/// Spawns a shell after waitTime and gives it a fixed relative push and spin.
	/// </summary>
	private IEnumerator<float> ejectshell(float waitTime)
	{
		yield return Timing.WaitForSeconds(waitTime);
		Transform shellInstance = PoolManager.Pools["Bullet"].Spawn(this.shell, this.shellPos.transform.position, this.shellPos.transform.rotation);
		shellInstance.GetComponent<Rigidbody>().AddRelativeForce(20f, 80f, 0f);
		shellInstance.GetComponent<Rigidbody>().AddRelativeTorque(35f, 45f, 0f);
	}

	private IEnumerator<float> deactivateShell(float waitTime)
	{
		yield return Timing.WaitForSeconds(waitTime);
	}
	/// <summary>
	/// Only the authoritative copy spawns a casing, and it gets no physics impulse, unlike
	/// ejectshell.
	/// </summary>
	private void ejectshellMethod()
	{
		if (HasAuthorityToUse)
			PoolManager.Pools["Bullet"].Spawn(this.shell, this.shellPos.transform.position, this.shellPos.transform.rotation);	
	}
	
	/// <summary>
	/// Gives each shot a random roll and activates the flash; the flashthemuzzle coroutine also
	/// hides the flash again after 0.05 s.
	/// </summary>
	private void flashthemuzzleMethod()
	{
		_tempMuzzleRotation.z = UnityEngine.Random.Range(0f, 360f);
		muzzle.transform.localEulerAngles = _tempMuzzleRotation;
		this.muzzle.gameObject.SetActive(true);
	}

	private IEnumerator<float> flashthemuzzle()
	{
		this.muzzle.transform.localEulerAngles = new Vector3(0f, 0f, UnityEngine.Random.Range(0f, 360f));
		this.muzzle.gameObject.SetActive(true);
		yield return Timing.WaitForSeconds(0.05f);
		this.muzzle.gameObject.SetActive(false);
	}

	/// <summary>
	/// Retracts the weapon for 0.5 s while the grenade thrower is active and receives "throwstuff",
	/// then restores aiming.
	/// </summary>
	private IEnumerator<float> setThrowGrenade()
	{
		retract = true;
		grenadethrower.gameObject.SetActive(true);
		if (thirdPersonAnimationController != null)
		{
			thirdPersonAnimationController.SetTrigger("GT");
		}
		grenadethrower.gameObject.SendMessage("throwstuff");
		yield return Timing.WaitForSeconds(0.5f);
		retract = false;
		canaim = true;
		grenadethrower.gameObject.SetActive(false);
	}

	/// <summary>
	/// Replaces the reserve rather than adding to it.
	/// </summary>
	private void pickAmmo(int inventoryAmmo)
	{
		ammo = inventoryAmmo;
		inventory.UpdateCurrentWeaponAmmo(ammo);
	}

	/// <summary>
	/// Moves projectilePos to the given pose before the normal fire path runs.
	/// </summary>
	public void fire(Vector3 position, Quaternion rotation)
	{
		projectilePos.position = position;
		projectilePos.rotation = rotation;
		fire();
	}

	public void ThrowGrenade()
	{
		inventory.ThrowGrenade();
		Timing.RunCoroutine(setThrowGrenade());
	}
	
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
        
	/// <summary>
	/// Element 0 must be the Animation and element 1 the default clip transform. The last element's
	/// GameObject is reparented under gunClipTransform with zero local offset and rotation; with
	/// exactly two elements, that is the default clip itself.
	/// </summary>
	public void SetReferences(List<Component> references)
	{
		myanimation = references[0] as Animation;
		defaultGunClipTransform = references[1] as Transform;
		var gunclip = references[references.Count-1].gameObject;
		gunclip.transform.SetParent(gunClipTransform,false);
		gunclip.transform.localPosition = Constants.vector3Zero;
		gunclip.transform.localRotation = Constants.quaternionIdentity;
	}
    }
}
