/*
 * Drives a rocket launcher in the third-person view. Update reads one-frame input flags, picks
 * target field-of-view values, auto-reloads when the clip is empty, fires, and then clears the
 * flags. fire spawns a pooled rocket and sets Animator parameters on the parent
 * ThirdPersonAnimationController. reload starts the setreload coroutine, which moves rounds from
 * the reserve into the clip and switches the launcher and left-hand rockets on and off. The
 * current state of Animator layer 1 is what stops a second fire or reload from starting.
 * SetReferences must supply the Animation and rocket before Start, because Start and onstart use
 * them without checks.
 */
using MovementEffects;
using PathologicalGames;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
	public class RPGThirdPerson : MonobehaviorBase, IWeaponFunctionsExtended
	{
		public float       aimFOV = 45f;
		public Vector3     normalposition;
		public float       normalFOV = 65f;
		public float       weaponnormalFOV = 32f;
		public float       weaponaimFOV = 20f;
		public Vector3     aimposition;
		public Vector3     retractPos;
		public float       speed = 1f;
		public int         ammoToReload = 1;
		public string      fireSound;
		public string      reloadSound;
		public Transform   rocket;
		public Transform   projectile;
		public Transform   projectilePos;
		public Transform   muzzle;
		public AnimationClip fireAnim;
		public AnimationClip reloadAnim;
		public float       smoothdamping = 2f;
		public Camera      weaponcamera;
		/// <summary>
		/// Target main-camera FOV, chosen on every Update. weaponnextfield is the weapon-camera
		/// target, and Update compares it with weaponaimFOV to decide whether the crosshair is
		/// shown.
		/// </summary>
		private float      nextField;
		private float      weaponnextfield;
		public float       runYrotation;
		private Vector3    wantedrotation;
		public float       recoil = 5f;
		public float       fireAnimSpeed = 1.1f;
		/// <summary>
		/// True for the 0.5 s of setThrowGrenade. While it is set, Update blocks firing and aiming.
		/// </summary>
		private bool       retract;
		/// <summary>
		/// Reserve rounds outside the clip. setreload tops currentammo up toward clipSize from this
		/// count.
		/// </summary>
		public int         ammo = 200;
		private bool       isreloading;
		public int         currentammo = 20;
		public int         clipSize = 20;
		public Transform   grenadethrower;
		public Transform   recoilCamera;
		public Transform   player;
		public float       damage;
		public float       runXrotation = 20f;
		public Vector3     runposition = Vector3.zero;

		/// <summary>
		/// Update reads these flags once and clears them at its end, so a caller must set them on
		/// every frame it wants the action.
		/// </summary>
		public bool FireInput { get; set; }

		public bool ReloadInput { get; set; }

		public bool ThrowGrenadeInput { get; set; }

		public bool AimInput { get; set; }

		private playercontroller        playercontrol;
		private weaponselector          inventory;
		private Animation               myanimation;
		private ThirdPersonAnimationController thirdPersonAnimationController;
		private Vector3                 startingLocalRotation;
		private AnimatorStateInfo       _currentAnimtionStateInfo;


		public Transform leftHandRocket;

		private WeaponCommonProperties weaponProperties;
		public RPGHelper               aimHelper;
		public RPGHelper               rpgHelper;

		/// <summary>
		/// canreload drops to false only when both the clip and the reserve are empty.
		/// </summary>
		private bool canaim = true;
		private bool canfire = true;
		private bool canreload = true;

		/// <summary>
		/// Full-path hashes of the chest-layer fire and reload states, compared with the current
		/// state of Animator layer 1 in fire and reload.
		/// </summary>
		int trooperFireHash   = Animator.StringToHash("ChestLayer.trooperFire");
		int trooperReloadHash = Animator.StringToHash("ChestLayer.trooperReload");

		public float fireAnimationStateSpeed = 1f;
		public float reloadAnimationStateSpeed = 1f;
		/// <summary>
		/// Subtracted from the Animator speed parameters. With the defaults, the fire speed is 1 ×
		/// 1.1 − 0.1 = 1.0.
		/// </summary>
		public float thirdPersonAnimationSpeedCompensator = 0.1f;

		/// <summary>
		/// Seeds WeaponCommonProperties with the inspector ammo and damage, then copies the current
		/// local position into every pose vector, so all four start equal.
		/// </summary>
		private void Awake()
		{
			weaponProperties = GetComponent<WeaponCommonProperties>();
			weaponProperties.SetAmmoCount(currentammo, ammo);
			weaponProperties.Damage = damage;
			weaponProperties.RegisterWeaponFunctions(this, false); // Register this weapon

			normalposition = myTransform.localPosition;
			aimposition    = normalposition;
			retractPos     = normalposition;
			runposition    = normalposition;

			// Both FOV baselines are read from the same camera on recoilCamera and replace the
			// inspector defaults.
			normalFOV = recoilCamera.GetComponent<Camera>().fieldOfView;

			weaponnormalFOV = recoilCamera.GetComponent<Camera>().fieldOfView;

			#region Maze Militia

			if (player == null)
			{
				// Falls back to the hierarchy root when no player is assigned. playercontrol is
				// read from it here, and inventory is read from it in onstart.
				player = myTransform.root;
			}

			#endregion
			thirdPersonAnimationController = GetComponentInParent<ThirdPersonAnimationController>();
			playercontrol = player.GetComponent<playercontroller>();
		}

		/// <summary>
		/// Detaches UpdateAmmoCount from the ammoCountUpdated event of this object's
		/// WeaponCommonProperties, if that component is present.
		/// </summary>
		private void OnDestroy()
		{
			if (GetComponent<WeaponCommonProperties>() != null)
			{
				GetComponent<WeaponCommonProperties>()
						.ammoCountUpdated -= UpdateAmmoCount;
			}
		}

		public void UpdateAmmoCount(int currentAmmo, int totalAmmo)
		{
			currentammo = currentAmmo;
			ammo        = totalAmmo;
		}

		private void SetRuntimeAnimatorController()
		{
			if (thirdPersonAnimationController != null)
			{
				thirdPersonAnimationController.SetDefaultRuntimeAnimatorController();
			}
		}

		/// <summary>
		/// Hides the left-hand rocket. Once SetReferences has supplied myanimation, it also poses
		/// the legacy Animation on the last frame of the reload clip by setting normalizedTime to 1
		/// and sampling.
		/// </summary>
		private void OnEnable()
		{
			SetRuntimeAnimatorController();
			leftHandRocket.gameObject.SetActive(false);
			if (myanimation != null)
			{
				myanimation.Play(reloadAnim.name);
				myanimation[reloadAnim.name].normalizedTime = 1f;
				myanimation.Sample();
			}
		}

		/// <summary>
		/// Puts both Animator speed parameters back to 1, undoing the values that fire and reload
		/// write.
		/// </summary>
		private void OnDisable()
		{
			leftHandRocket.gameObject.SetActive(false);
			if (thirdPersonAnimationController != null)
			{
				thirdPersonAnimationController.animator.SetFloat(Constants.FireAnimationSpeedId, 1f);
				thirdPersonAnimationController.animator.SetFloat(Constants.ReloadAnimationSpeedId, 1f);
			}
		}

		/// <summary>
		/// Calls Stop on myanimation without a null check, so SetReferences must have run first.
		/// </summary>
		private void Start()
		{
			startingLocalRotation = myTransform.localEulerAngles;
			nextField             = normalFOV;
			weaponnextfield       = weaponnormalFOV;
			myanimation.Stop();
			onstart();
		}

		private void Update()
		{
			// Copies without authority skip all input handling and can still be driven through the
			// public fire methods.
			if (!HasAuthorityToUse)
			{
				return;
			}

			// Allows at most one throw per second. The timestamp is kept on the player's
			// weaponselector, not on this weapon.
			if (ThrowGrenadeInput && inventory.grenade > 0 && Time.timeSinceLevelLoad > inventory.lastGrenade + 1f)
			{
				inventory.lastGrenade = Time.timeSinceLevelLoad;
				ThrowGrenade();
			}

			if (retract)
			{
				canfire         = false;
				canaim          = false;
				weaponnextfield = weaponnormalFOV;
				nextField       = normalFOV;
			}
			else
			{
				canfire        = true;
				wantedrotation = startingLocalRotation;
				if (AimInput && canaim)
				{
					weaponnextfield = weaponaimFOV;
					nextField       = aimFOV;
				}
				else
				{
					weaponnextfield = weaponnormalFOV;
					nextField       = normalFOV;
				}
			}

			// Recomputes the FOV targets after the retract branch, so the final targets depend
			// only on AimInput and canaim.
			if (AimInput && canaim)
			{
				weaponnextfield = weaponaimFOV;
				nextField       = aimFOV;
			}
			else
			{
				weaponnextfield = weaponnormalFOV;
				nextField       = normalFOV;
			}

			// On an empty clip with no reserve, firing and reloading are disabled and a fire press
			// only plays dry-fire. With reserve left, reload is called on every frame until its
			// own guards let it start.
			if (currentammo == 0 || currentammo <= 0)
			{
				if (ammo <= 0)
				{
					canfire   = false;
					canreload = false;
					if (FireInput)
					{
						AudioManager.Instance.PlaySFX("dryfire", myTransform);
					}
				}
				else
				{
					canreload = true;
					reload();
				}
			}

			// The crosshair shows only when not aiming. Aiming, reloading, or being unable to fire
			// all hide it.
			if (!isreloading && canfire)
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
			// reset Inputs            
			FireInput           = false;
			ReloadInput         = false;
			ThrowGrenadeInput   = false;
			AimInput            = false;
		}

		/// <summary>
		/// Passes false to each assigned helper, which RPGHelper.MaroVaroAvyo turns into
		/// SwitchOnAutoShoot(true) for the local player only.
		/// </summary>
		public void doRetract()
		{
			if (aimHelper)
			{
				aimHelper.MaroVaroAvyo(false);
			}

			if (rpgHelper)
			{
				rpgHelper.MaroVaroAvyo(false);
			}
		}

		/// <summary>
		/// Resolves inventory from the player on first use and registers the reserve. It then
		/// either resumes a pending reload or readies the launcher: rocket visible, switch sound
		/// played, aiming and firing allowed.
		/// </summary>
		private void onstart()
		{
			if (inventory == null)
			{
				inventory = player.GetComponent<weaponselector>();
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
				rocket.gameObject.SetActive(true);
				AudioManager.Instance.PlaySFX("switchweapon", myTransform);
				canaim  = true;
				canfire = true;
			}
		}

		public void fire()
		{
			// Fires only while Animator layer 1 is in neither the fire state nor the reload state,
			// which spaces out shots. Copies without authority skip this check.
			_currentAnimtionStateInfo = thirdPersonAnimationController.animator.GetCurrentAnimatorStateInfo(1);
			if (_currentAnimtionStateInfo.fullPathHash != trooperFireHash && _currentAnimtionStateInfo.fullPathHash != trooperReloadHash || !HasAuthorityToUse)
			{
				float num = UnityEngine.Random.Range(-0.05f, -0.01f);
				flashthemuzzleMethod();
				inventory.FireWeapon(projectilePos.position, projectilePos.rotation);
				// The loaded rocket model stays hidden until setreload shows it again.
				rocket.gameObject.SetActive(false);
				// The rocket comes from the "Bullet" pool. It records the root object as its
				// owner, carries the weapon id and damage, and scales uniformly with the root's x
				// scale (0.5 for a half-size player).
				rocket spawnedRocket = PoolManager.Pools["Bullet"].Spawn(projectile, projectilePos.transform.position, projectilePos.transform.rotation).GetComponent<rocket>();
				spawnedRocket.owner                = myTransform.root.gameObject;
				spawnedRocket.sourceWeaponId       = weaponProperties.weaponId;
				spawnedRocket.damage               = weaponProperties.Damage;
				spawnedRocket.transform.localScale = Constants.vector3One * myTransform.root.localScale.x;
				AudioManager.Instance.PlaySFX(fireSound, myTransform);
				if (thirdPersonAnimationController != null)
				{
					// The Animator fire speed is fireAnimationStateSpeed × fireAnimSpeed minus the
					// compensator.
					thirdPersonAnimationController.animator.SetFloat(Constants.FireAnimationSpeedId, fireAnimationStateSpeed * fireAnimSpeed - thirdPersonAnimationSpeedCompensator);
					thirdPersonAnimationController.SetTrigger("Fire");
				}
				currentammo--;
				inventory.CurrentAmmo = currentammo;
				// Only the authoritative copy reloads automatically after the last round.
				if (currentammo <= 0 && HasAuthorityToUse)
				{
					reload();
				}
			}
		}

		/// <summary>
		/// Skipped while layer 1 is already in the reload state (unless the copy lacks authority),
		/// while canreload is false, or while a reload is already running.
		/// </summary>
		public void reload()
		{
			_currentAnimtionStateInfo = thirdPersonAnimationController.animator.GetCurrentAnimatorStateInfo(1);
			if (_currentAnimtionStateInfo.fullPathHash != trooperReloadHash || !HasAuthorityToUse)
			{
				if (canreload && !isreloading)
				{
					inventory.ReloadWeapon();
					// The coroutine lasts the legacy reload clip's length divided by
					// reloadAnimationStateSpeed, so a 2 s clip at speed 2 takes 1 s. The same
					// speed is applied to the clip, and the Animator gets it minus the
					// compensator.
					Timing.RunCoroutine(setreload(myanimation[reloadAnim.name].length / reloadAnimationStateSpeed));
					AudioManager.Instance.PlaySFX(reloadSound, myTransform);
					myanimation[reloadAnim.name].speed = reloadAnimationStateSpeed;
					myanimation.Play(reloadAnim.name);
					if (thirdPersonAnimationController != null)
					{
						thirdPersonAnimationController.animator.SetFloat(Constants.ReloadAnimationSpeedId, reloadAnimationStateSpeed - thirdPersonAnimationSpeedCompensator);
						thirdPersonAnimationController.SetTrigger("Reload");
					}
				}
			}
		}

		/// <summary>
		/// Shows the muzzle at a random roll for 0.05 s. flashthemuzzleMethod only shows it,
		/// reusing one cached rotation vector.
		/// </summary>
		private IEnumerator<float> flashthemuzzle()
		{
			muzzle.transform.localEulerAngles = new Vector3(0f, 0f, UnityEngine.Random.Range(0f, 360f));
			muzzle.gameObject.SetActive(true);
			yield return Timing.WaitForSeconds(0.05f);
			muzzle.gameObject.SetActive(false);
		}

		Vector3 _tempMuzzleRotation = Constants.vector3Zero;

		private void flashthemuzzleMethod()
		{
			_tempMuzzleRotation.z = UnityEngine.Random.Range(0f, 360f);
			muzzle.transform.localEulerAngles = _tempMuzzleRotation;
			muzzle.gameObject.SetActive(true);
		}

		public void doNormal()
		{
			if (aimHelper)
			{
				aimHelper.MaroVaroAvyo(true);
			}

			if (rpgHelper)
			{
				rpgHelper.MaroVaroAvyo(true);
			}

			onstart();
		}

		/// <summary>
		/// Splits waitTime into 40%, 30% and 30%. Climbing and switching are locked first, rounds
		/// move at the 40% mark, the launcher rocket reappears at 70%, and the locks lift at the
		/// end. A 2 s reload therefore waits 0.8 s, 0.6 s and 0.6 s.
		/// </summary>
		private IEnumerator<float> setreload(float waitTime)
		{
			playercontrol.canclimb   = false;
			inventory.CanSwitch = false;
			var oldammo = currentammo;
			isreloading = true;
			canaim      = false;
			yield return Timing.WaitForSeconds(waitTime * 0.4f);
			leftHandRocket.gameObject.SetActive(true);
			// Because the value passed to Clamp equals its minimum, the result is min(clipSize −
			// oldammo, ammo). With a clip of 20, an old count of 0 and a reserve of 12, it adds
			// 12. With a reserve of 200, it adds 20.
			var addition = Mathf.Clamp(clipSize - oldammo, clipSize - oldammo, ammo);
			currentammo      += addition;
			inventory.CurrentAmmo  = currentammo;
			ammo                -= addition;
			inventory.UpdateCurrentWeaponAmmo(ammo);
			yield return Timing.WaitForSeconds(waitTime * 0.3f);
			rocket.gameObject.SetActive(true);
			leftHandRocket.gameObject.SetActive(false);
			yield return Timing.WaitForSeconds(waitTime * 0.3f);
			isreloading              = false;
			canaim                   = true;
			inventory.CanSwitch = true;
			playercontrol.canclimb   = true;
		}

		/// <summary>
		/// Sets retract for 0.5 s, fires the "GT" trigger and sends throwstuff to the thrower.
		/// Afterwards it restores aiming and hides the thrower.
		/// </summary>
		IEnumerator<float> setThrowGrenade()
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
			canaim  = true;
			grenadethrower.gameObject.SetActive(false);
		}

		/// <summary>
		/// Replaces the reserve with the given count and pushes it to the inventory.
		/// </summary>
		private void pickAmmo(int inventoryAmmo)
		{
			ammo = inventoryAmmo;
			inventory.UpdateCurrentWeaponAmmo(ammo);
		}

		#region Maze Militia

		/// <summary>
		/// Moves the spawn point to the given pose first, so the rocket leaves from there.
		/// </summary>
		public void fire(Vector3 position, Quaternion rotation)
		{
			projectilePos.position = position;
			projectilePos.rotation = rotation;
			fire();
		}

		/// <summary>
		/// The inventory's ThrowGrenade runs before the coroutine starts.
		/// </summary>
		public void ThrowGrenade()
		{
			inventory.ThrowGrenade();
			Timing.RunCoroutine(setThrowGrenade());
		}

		public bool HasAuthorityToUse { get; set; }

		/// <summary>
		/// Authority gates Update and the auto-reload in fire. Copies without it also skip the
		/// Animator-state checks in fire and reload.
		/// </summary>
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
		/// References
		///		List[0] : Animation
		///     List[1] : rocket (Transform)
		/// </summary>
		/// <param name="references">List of references</param>
		public void SetReferences(List<Component> references)
		{
			myanimation = (Animation)references[0];
			rocket      = (Transform)references[1];
			Transform reference = references[references.Count - 1].transform;
			reference.SetParent(leftHandRocket,false);
			reference.localPosition = Constants.vector3Zero;
			reference.localRotation = Constants.quaternionIdentity;
			reference.localScale    = Constants.vector3One;
		}

		#endregion
	}
}
