/*
 * Drives a first-person rocket launcher animated by a legacy Animation. On each authoritative
 * Update it eases the main and weapon camera FOVs toward their targets, slides the weapon toward
 * its retract, aim or normal pose, auto-reloads on an empty clip and fires, then clears the
 * one-frame input flags. fire and reload are refused while any clip on myanimation is playing, so
 * the ready, hide, fire and reload clips all act as lockouts. setreload moves rounds from the
 * reserve into the clip partway through the reload and mirrors the counts into the player's
 * weaponselector.
 */
using MovementEffects;
using PathologicalGames;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
	public class RPG : MonobehaviorBase, IWeaponFunctions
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
		public AnimationClip readyAnim;
		public AnimationClip hideAnim;
		public float       smoothdamping = 2f;
		public Camera      weaponcamera;
		private float      nextField;
		private float      weaponnextfield;
		public float       runYrotation;
		private Vector3    wantedrotation;
		public float       recoil = 5f;
		public float       fireAnimSpeed = 1.1f;
		/// <summary>
		/// True for the 0.5 s of setThrowGrenade. During that time Update pulls the weapon to
		/// retractPos and blocks firing and aiming.
		/// </summary>
		private bool       retract;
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

		public bool FireInput { get; set; }

		public bool ReloadInput { get; set; }

		public bool ThrowGrenadeInput { get; set; }

		public bool AimInput { get; set; }

		private playercontroller playercontrol;
		private weaponselector   inventory;
		private Animation        myanimation;
		/// <summary>
		/// The Camera on recoilCamera, cached in Awake. Update eases its FOV toward nextField.
		/// </summary>
		private Camera           _currentMainCamera;

		private WeaponCommonProperties weaponProperties;
		public RPGHelper               aimHelper;
		public RPGHelper               rpgHelper;

		private bool canaim = true;
		private bool canfire = true;
		private bool canreload = true;

		/// <summary>
		/// Seeds WeaponCommonProperties with the inspector ammo and damage, and caches the player
		/// controller and main camera. The inspector pose vectors are kept as set.
		/// </summary>
		private void Awake()
		{
			weaponProperties = GetComponent<WeaponCommonProperties>();
			weaponProperties.SetAmmoCount(currentammo, ammo);
			weaponProperties.Damage = damage;
			weaponProperties.RegisterWeaponFunctions(this, true); // Register this weapon
			#region Maze Militia

			if (player == null)
			{
				player = myTransform.root;
			}

			#endregion
			playercontrol      = player.GetComponent<playercontroller>();
			_currentMainCamera = recoilCamera.GetComponent<Camera>();
		}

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

		/// <summary>
		/// Working copy of the weapon's local position. Update steps it and writes it back, and
		/// OnEnable reloads it from the transform.
		/// </summary>
		Vector3 _tempLocalPosition;

		/// <summary>
		/// Once myanimation is set, poses the legacy Animation on the last frame of the fire clip.
		/// </summary>
		private void OnEnable()
		{
			_tempLocalPosition = myTransform.localPosition;
			if (myanimation != null)
			{
				myanimation.Play(fireAnim.name);
				myanimation[fireAnim.name].normalizedTime = 1f;
				myanimation.Sample();
			}
		}

		float _step;

		/// <summary>
		/// Snaps the weapon to normalposition after onstart. Requires SetReferences to have
		/// supplied myanimation.
		/// </summary>
		private void Start()
		{
			nextField       = normalFOV;
			weaponnextfield = weaponnormalFOV;
			myanimation.Stop();
			onstart();
			myTransform.localPosition = normalposition;
		}

		float _newField;
		float _newfieldweapon;

		float _currentField;
		float _currentFieldWeapon;
		float _dt;

		private void Update()
		{
			if (!HasAuthorityToUse)
			{
				return;
			}

			_dt   = Time.deltaTime;
			_step = speed * _dt;
			_currentField = _currentMainCamera.fieldOfView;
			_currentFieldWeapon = weaponcamera.fieldOfView;
			// Eases each camera FOV toward its target with an interpolation factor of deltaTime ×
			// 2 (0.04 at 50 fps).
			if (_currentField - nextField > 0.02f || _currentField - nextField < 0.02f)
			{
				_newField = FastImplementations.Lerp(_currentField, nextField, _dt * 2f);
				_currentMainCamera.fieldOfView = _newField;
			}

			if (_currentFieldWeapon - weaponnextfield > 0.02f || _currentFieldWeapon - weaponnextfield < 0.02f)
			{
				_newfieldweapon = FastImplementations.Lerp(_currentFieldWeapon, weaponnextfield, _dt * 2f);
				weaponcamera.fieldOfView = _newfieldweapon;
			}

			// Grenades also wait for the reload clip to stop and for one second since the last
			// throw, timed on the player's weaponselector.
			if (ThrowGrenadeInput &&
				!myanimation.IsPlaying(reloadAnim.name) &&
				inventory.grenade > 0 &&
				Time.timeSinceLevelLoad > inventory.lastGrenade + 1f)
			{
				inventory.lastGrenade = Time.timeSinceLevelLoad;
				ThrowGrenade();
			}

			if (retract)
			{
				canfire = false;
				canaim  = false;
				// Retracting moves twice as fast as aiming. With speed 1 at 50 fps, that is 0.04
				// units per frame instead of 0.02. Positions within 1e-07 count as reached.
				if (!FastImplementations.Equal(_tempLocalPosition, retractPos, 1e-07f))
				{
					_tempLocalPosition     = FastImplementations.MoveTowards(_tempLocalPosition, retractPos, _step * 2f);
					myTransform.localPosition = _tempLocalPosition;
				}

				weaponnextfield = weaponnormalFOV;
				nextField       = normalFOV;
			}
			else
			{
				canfire         = true;
				wantedrotation  = Vector3.zero;
				if (AimInput && canaim)
				{
					if (!FastImplementations.Equal(_tempLocalPosition, aimposition, 1e-07f))
					{
						_tempLocalPosition     = FastImplementations.MoveTowards(_tempLocalPosition, aimposition, _step);
						myTransform.localPosition = _tempLocalPosition;
					}

					weaponnextfield = weaponaimFOV;
					nextField       = aimFOV;
				}
				else
				{
					if (!FastImplementations.Equal(_tempLocalPosition, normalposition, 1e-07f))
					{
						_tempLocalPosition     = FastImplementations.MoveTowards(_tempLocalPosition, normalposition, _step);
						myTransform.localPosition = _tempLocalPosition;
					}

					weaponnextfield = weaponnormalFOV;
					nextField       = normalFOV;
				}
			}

			// On an empty clip with no reserve, firing and reloading stop, and a fire press plays
			// dry-fire only if it isn't already playing. With reserve left, reload is tried on
			// every frame until its guards allow it.
			if (currentammo == 0 || currentammo <= 0)
			{
				if (ammo <= 0)
				{
					canfire   = false;
					canreload = false;
					if (FireInput)
					{
						AudioManager.Instance.PlaySFXIfNotPlaying("dryfire", myTransform);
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
		/// The helpers receive false, which RPGHelper turns into SwitchOnAutoShoot(true) for the
		/// local player. The hide clip then blocks fire and reload until it ends.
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

			myanimation.Play(hideAnim.name);
		}

		/// <summary>
		/// Readies the launcher or resumes a pending reload. The ready clip it plays holds off
		/// firing until that clip finishes.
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
				myanimation.Play(readyAnim.name);
				canaim  = true;
				canfire = true;
			}
		}

		public void fire()
		{
			// Any playing clip, including the previous fire clip, blocks the shot, so the fire
			// rate follows the fireAnim length divided by fireAnimSpeed.
			if (!myanimation.isPlaying)
			{
				flashthemuzzleMethod();
				inventory.FireWeapon(projectilePos.position, projectilePos.rotation);
				rocket.gameObject.SetActive(false);
				// Pooled rocket with the root as owner, the weapon id and damage, and uniform
				// scale from the root's x scale.
				rocket spawnedRocket = PoolManager.Pools["Bullet"].Spawn(projectile,  projectilePos.transform.position,  projectilePos.transform.rotation).GetComponent<rocket>();
				spawnedRocket.owner           = myTransform.root.gameObject;
				spawnedRocket.sourceWeaponId  = weaponProperties.weaponId;
				spawnedRocket.damage          = weaponProperties.Damage;
				spawnedRocket.transform.localScale = Constants.vector3One * myTransform.root.localScale.x;
				AudioManager.Instance.PlaySFX(fireSound, myTransform);
				myanimation[fireAnim.name].speed = fireAnimSpeed;
				myanimation.Play(fireAnim.name);
				currentammo--;
				inventory.CurrentAmmo = currentammo;
				// reload returns at once here because the fire clip has just started. Update's
				// empty-clip branch retries until the clip ends.
				if (currentammo <= 0)
				{
					reload();
				}
			}
		}

		public void reload()
		{
			// Needs no clip playing, canreload set, and no reload already in progress.
			if (!myanimation.isPlaying && canreload && !isreloading)
			{
				inventory.ReloadWeapon();
				// The coroutine spans the reload clip's length, and the clip plays alongside it.
				Timing.RunCoroutine(setreload(myanimation[reloadAnim.name].length));
				AudioManager.Instance.PlaySFX(reloadSound, myTransform);
				myanimation.Play(reloadAnim.name);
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
		/// Splits waitTime into 40% and 60%. It locks climbing and switching, shows the rocket and
		/// moves rounds at the 40% mark, then unlocks at the end.
		/// </summary>
		private IEnumerator<float> setreload(float waitTime)
		{
			playercontrol.canclimb   = false;
			inventory.CanSwitch = false;
			var oldammo = currentammo;
			isreloading = true;
			canaim      = false;
			yield return Timing.WaitForSeconds(waitTime * 0.4f);
			rocket.gameObject.SetActive(true);
			// Yields min(clipSize − oldammo, ammo). With a clip of 20, an old count of 5 and a
			// reserve of 8, it adds 8, leaving 13 in the clip and 0 in reserve.
			var addition = Mathf.Clamp(clipSize - oldammo, clipSize - oldammo, ammo);
			currentammo      += addition;
			inventory.CurrentAmmo  = currentammo;
			ammo                -= addition;
			inventory.UpdateCurrentWeaponAmmo(ammo);
			yield return Timing.WaitForSeconds(waitTime * 0.6f);
			isreloading              = false;
			canaim                   = true;
			inventory.CanSwitch = true;
			playercontrol.canclimb   = true;
		}

		/// <summary>
		/// Holds retract for 0.5 s while the thrower receives throwstuff, then restores aiming and
		/// hides the thrower.
		/// </summary>
		IEnumerator<float> setThrowGrenade()
		{
			retract = true;
			grenadethrower.gameObject.SetActive(true);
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

		public void ThrowGrenade()
		{
			inventory.ThrowGrenade();
			Timing.RunCoroutine(setThrowGrenade());
		}

		#region Maze Militia

		/// <summary>
		/// Update returns at once for copies without authority.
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

		/// <summary>
		/// References
		///		List[0] : Animation
		///		List[1] : projectilePos
		///		List[2] : muzzle
		///		List[3] : rocket (Transform)
		/// </summary>
		/// <param name="references">List of references</param>
		public void SetReferences(List<Component> references)
		{
			myanimation = (Animation)references[0];
			projectilePos    = (Transform)references[1];
			muzzle      = (Transform)references[2];
			rocket = (Transform)references[3];
		}

		#endregion
	}
}
