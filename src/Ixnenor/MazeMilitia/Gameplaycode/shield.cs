/*
 * Drives a first-person shield weapon: each frame it reads one-frame input flags, eases two camera
 * fields of view, handles grenade throws, moves between a normal and a retracted pose, toggles
 * guarding, and fires or reloads through a raycast firer and the player's weapon selector. Awake
 * resolves components, SetReferences must supply the Animation before Start runs, and Start calls
 * onstart to push settings into the firer and play the ready animation. Reloads and grenade throws
 * run as timed coroutines that lock aiming, switching and climbing until they finish. All
 * per-frame work is skipped unless HasAuthorityToUse is true.
 */
using UnityEngine;
using MovementEffects;
using PathologicalGames;
using System.Collections.Generic;
namespace Ixnenor.MazeMilitia.Gameplaycode
{
	/// <summary>
	/// Guarding is the aimed state: while AimInput holds, firing is disabled and the guard
	/// animation plays, so the shield either blocks or fires but never both in one frame.
	/// </summary>
	public class shield : MonobehaviorBase, IWeaponFunctions 
	{
		
		public float normalFOV = 65f;
		public float weaponnormalFOV = 32f;
		public float speed = 1f;
		public int projectilecount = 1;
		/// <summary>
		/// Overwritten with spreadNormal on every non-retracted frame and copied into the firer
		/// each frame, so changing it in the inspector has no lasting effect.
		/// </summary>
		private float inaccuracy = 0.02f;
		public float spreadNormal = .08f;
		public float spreadAim = .02f;
		public float force = 500f;
		public float damage = 50f;
		public float range = 100f;
		public float smoothdamping = 2.0f;
		public float recoil = 5f;
		public float fireAnimSpeed = 1.1f;
		public int ammo = 200;
		public int currentammo = 20;
		public int clipSize = 20;
		public string fireSound ;
		public string readySound ;
		public string reloadSound ;
		
		public UnityEngine.AnimationClip fireAnim;
		public UnityEngine.AnimationClip reloadAnim;
		public UnityEngine.AnimationClip readyAnim;
		public UnityEngine.AnimationClip guardAnim;
		public UnityEngine.AnimationClip unguardAnim;
		public UnityEngine.AnimationClip hideAnim;
		
		public GameObject shell;
		public Transform shellPos;
		public float shellejectdelay;
		public Transform muzzle;
		public Vector3 normalposition;
		public Vector3 retractPos;
		
		public Camera weaponcamera;
		public Transform recoilCamera;
		public float runXrotation = 20f;
		public float runYrotation = 0f;
		public Vector3 runposition = Vector3.zero;
		private Vector3 wantedrotation;
		private bool retract = false;
		private bool isreloading = false;
		
		public Transform grenadethrower;
		public Transform rayfirer;
		public Transform player;
		private bool canaim = true;
		private bool canfire = true;
		private bool canreload = true;
		private bool isguarding = false;
		private bool lastguarding = false;
		private float nextField;
		private float weaponnextfield;
		private raycastfire weaponfirer;
		private playercontroller playercontrol;
		private weaponselector inventory;
		private Animation myanimation;
		
		/// <summary>
		/// Each input flag is read during one Update and cleared at its end, so callers must set it
		/// again every frame they want it held.
		/// </summary>
		public bool FireInput { get; set; }
		public bool ReloadInput { get; set; }
		public bool ThrowGrenadeInput { get; set; }
		public bool AimInput { get; set; }
		private void Awake()
		{
			WeaponCommonProperties weaponProperties = GetComponent<WeaponCommonProperties>();
			weaponProperties.SetAmmoCount(currentammo,ammo);
			weaponProperties.Damage = damage;
			weaponProperties.RegisterWeaponFunctions(this, true);
			if (player == null)
			{
				player = myTransform.root;
			}
			weaponfirer = rayfirer.GetComponent<raycastfire>();
			playercontrol = player.GetComponent<playercontroller>();
			// rayfirer and recoilCamera must be assigned with raycastfire and Camera components,
			// or the lookups here or the first Update will throw.
			_currentMainCamera = this.recoilCamera.GetComponent<Camera>();
		}
		
		void OnDestroy()
		{
			if(GetComponent<WeaponCommonProperties>() != null)
			{
				GetComponent<WeaponCommonProperties>().ammoCountUpdated -= UpdateAmmoCount;
			}
		}

		public void UpdateAmmoCount(int currentAmmo,int totalAmmo)
		{
			currentammo = currentAmmo;
			ammo = totalAmmo;
		}

		void OnEnable()
		{
			_tempLocalPosition = myTransform.localPosition;
			lastguarding = false;
			isguarding = false;
			// myanimation comes from SetReferences, so on the very first enable it can still be
			// null and this snap-to-pose is skipped.
			if(myanimation != null)
			{
				string animationName = fireAnim.name;
				if(AimInput)
				{
					animationName = guardAnim.name;
					isguarding = true;
				}
				else
				{
					isguarding = false;
				}
				myanimation.Play(animationName);
				// Jumping to the clip's end and sampling shows the final pose of fire or guard at
				// once instead of replaying the clip after re-enable.
				myanimation[animationName].normalizedTime = 1f;
				myanimation.Sample();
			}
		}
		
		void Start()
		{
			lastguarding = isguarding;
			nextField = normalFOV;
			weaponnextfield = weaponnormalFOV;
			// Stopping all clips first matters because fire and reload refuse to start while any
			// clip is playing.
			myanimation.Stop();
			onstart();
			myTransform.localPosition = normalposition;
		}
		
		Vector3 _tempLocalPosition;
		float _step;
		float _newField;
		float _newfieldweapon;
		float _currentField;
		float _currentFieldWeapon;
		float _dt;
		Camera _currentMainCamera;
		Vector3 _tempMuzzleRotation = Constants.vector3Zero;
		void Update()
		{
			if(false == HasAuthorityToUse)
			{
				return;
			}
			if(ReloadInput && currentammo != clipSize && ammo > 0)
				reload();
			
			_dt = Time.deltaTime;
			// With speed 1 and a 60 fps frame, _step is about 0.0167 units, so the normal pose is
			// reached at 1 unit per second and the retract pose at 2.
			_step = speed * _dt;
			
			weaponfirer.Inaccuracy = inaccuracy;
			
			_currentField = _currentMainCamera.fieldOfView;
			_currentFieldWeapon = weaponcamera.fieldOfView;
			
			if( (_currentField - nextField) > 0.02f || (_currentField - nextField) < 0.02f)
			{
				// Moves the field of view a fraction of the way each frame; at 60 fps the factor
				// is about 0.033, so the gap shrinks by roughly 3 percent per frame.
				_newField = FastImplementations.Lerp(_currentField,nextField,_dt * 2.0f);
				_currentMainCamera.fieldOfView = _newField;
			}
			
			if((_currentFieldWeapon - weaponnextfield) > 0.02f || (_currentFieldWeapon - weaponnextfield) < 0.02f)
			{
				_newfieldweapon = FastImplementations.Lerp(_currentFieldWeapon,weaponnextfield,_dt * 2.0f);
				weaponcamera.fieldOfView = _newfieldweapon;
			}
			
			if(ThrowGrenadeInput)
			{
				if(false == myanimation.IsPlaying(reloadAnim.name))
				{
					if(inventory.grenade > 0)
					{
						// Grenades need stock left and more than one second since the last throw,
						// timed from level load and shared through the selector.
						if(Time.timeSinceLevelLoad > inventory.lastGrenade + 1)
						{
							inventory.lastGrenade = Time.timeSinceLevelLoad;
							ThrowGrenade();
						}
					}
				}
			}
			
			// Retract
			if(retract == true)
			{
				canfire = false;
				canaim = false;
				
				// While retracted, firing and aiming are blocked and the weapon slides toward
				// retractPos; setThrowGrenade sets and clears this flag around a throw.
				if(false == FastImplementations.Equal(_tempLocalPosition, retractPos,0.0000001f))
				{
					_tempLocalPosition = FastImplementations.MoveTowards(_tempLocalPosition, retractPos, _step * 2);
					myTransform.localPosition = _tempLocalPosition;
				}
				
				weaponnextfield = weaponnormalFOV;
				nextField = normalFOV;

				isguarding = false;
			}
			else
			{
				wantedrotation = Constants.vector3Zero;
				if(AimInput && canaim == true)
				{
					isguarding = true;
					canfire= false;
				}
				else
				{
					isguarding = false;
					canfire = true;
				}
				
				inaccuracy = spreadNormal;
				
				if(false == FastImplementations.Equal(_tempLocalPosition, normalposition,0.0000001f))
				{
					_tempLocalPosition = FastImplementations.MoveTowards(_tempLocalPosition, normalposition, _step );
					myTransform.localPosition = _tempLocalPosition;
				}
				
				weaponnextfield = weaponnormalFOV;
				nextField = normalFOV;
			}
			
			if(isguarding != lastguarding)
			{
				// The guard or unguard clip starts only on the frame the state changes, which is
				// why lastguarding is updated at the end of Update.
				Timing.RunCoroutine(doguard());
			}
			
			// An empty clip with no reserve blocks both fire and reload and plays a dry-fire sound
			// on a fire press; with reserve left a reload is requested every frame until it
			// starts.
			if(currentammo == 0 || currentammo <= 0)
			{
				if(ammo <=0)
				{
					canfire = false;
					canreload = false;
					if(FireInput)
					{
						AudioManager.Instance.PlaySFXIfNotPlaying("dryfire",myTransform,100);
					}
				}
				else
				{
					canreload= true;
					reload();
				}
			}
			
			// The crosshair shows only when ready to fire and not guarding; while guarding canfire
			// is false, so in practice this branch hides it.
			if(isreloading == false && canfire == true)
			{
				if(isguarding == true)
				{
					inventory.ShowAim(false);
				}
				else
				{
					inventory.ShowAim(true);
				}
				if(FireInput)
				{
					fire();
				}
				
			}
			else
			{
				inventory.ShowAim(false);
			}
			lastguarding = isguarding;
			FireInput = false;
			ReloadInput = false;
			ThrowGrenadeInput = false;
			AimInput= false;
		}
		
		public void doRetract()
		{
			myanimation.Play(hideAnim.name);
		}
		
		void onstart()
		{
			if(weaponfirer == null)
			{
				weaponfirer = rayfirer.GetComponent<raycastfire>();
			}
			weaponfirer.Inaccuracy = inaccuracy;
			weaponfirer.damage = damage;
			weaponfirer.Range = range;
			weaponfirer.force = force;
			weaponfirer.projectilecount = projectilecount;
			if(inventory == null)
			{
				inventory = player.GetComponent<weaponselector>();
			}
			// Reports the reserve count to the selector and resets aim, animation and the ready
			// state; doNormal calls this again when the weapon returns to normal.
			inventory.InitCurrentWeaponAmmo(ammo);
			inventory.ShowAim(false);
			myanimation.Stop();
			
			// If the weapon was left mid-reload, the reload is restarted instead of playing the
			// ready clip.
			if(isreloading == true)
			{
				reload();
			}
			else
			{
				AudioManager.Instance.PlaySFX(readySound,myTransform,100);
				myanimation.Play(readyAnim.name);
				canaim = true;
				canfire = true;
				inventory.ShowAim(true);
			}
		}
		
		public void fire()
		{
			// Requiring no clip to be playing limits the rate of fire to one shot per fire clip,
			// whose length is divided by fireAnimSpeed.
			if(myanimation.isPlaying == false)
			{
				flashthemuzzleMethod();
				weaponfirer.fire();
				AudioManager.Instance.PlaySFX(fireSound,myTransform,100);
				myanimation[fireAnim.name].speed = fireAnimSpeed;
				myanimation.Play(fireAnim.name);
				currentammo--;
				inventory.CurrentAmmo = currentammo;
				ejectshellMethod();
				// Emptying the clip requests a reload at once, but the fire clip has just started,
				// so this call is refused and Update retries on later frames.
				if(currentammo <= 0)
				{
					reload();
				}
			}
		}
		
		public void reload()
		{
			// A reload starts only when no clip plays, reloading is allowed and none is already
			// running.
			if(myanimation.isPlaying == false) 
			{
				if(canreload == true)
				{
					if(isreloading == false)
					{
						inventory.ReloadWeapon();
						// The coroutine is timed from the reload clip's length, so ammo changes
						// halfway through the animation.
						Timing.RunCoroutine(setreload(myanimation[reloadAnim.name].length));
						AudioManager.Instance.PlaySFX(reloadSound,myTransform,100);
						myanimation.Play(reloadAnim.name);
					}
				}
			}
		}
		
		public void doNormal()
		{
			onstart();
		}
		IEnumerator<float> ejectshell(float waitTime)
		{
			yield return Timing.WaitForSeconds(waitTime);
			GameObject shellInstance = PoolManager.Pools["Bullet"].Spawn(this.shell,shellPos.transform.position,shellPos.transform.rotation).gameObject;
			shellInstance.GetComponent<Rigidbody>().AddRelativeForce(30,80,0);
			shellInstance.GetComponent<Rigidbody>().AddRelativeTorque(500,20,800);
		}

		void ejectshellMethod()
		{
			// Shells come from the "Bullet" pool and are spawned only for the player with
			// authority.
			if(HasAuthorityToUse)
			{
				PoolManager.Pools["Bullet"].Spawn(this.shell,shellPos.transform.position,shellPos.transform.rotation);
			}
		}

		void flashthemuzzleMethod()
		{
			// A random roll around z gives each muzzle flash a different look.
			_tempMuzzleRotation.z = UnityEngine.Random.Range(0f,360f);
			muzzle.transform.localEulerAngles = _tempMuzzleRotation;
			muzzle.gameObject.SetActive(true);
		}
		
		IEnumerator<float> deactivateShell(float waitTime)
		{
			yield return Timing.WaitForSeconds(waitTime);
		}
		
		IEnumerator<float> setreload(float waitTime)
		{
			// Climbing, weapon switching and aiming stay locked for the whole reload; with a 2
			// second clip ammo moves at 1 second and the locks lift at 2.
			playercontrol.canclimb = false;
			inventory.CanSwitch = false;
			int oldammo = currentammo;
			isreloading = true;
			canaim = false;
			yield return Timing.WaitForSeconds(waitTime * 0.5f);
			
			// Min and max are equal here, so the clamp yields clipSize-oldammo capped at the
			// reserve: clip 20, oldammo 5, reserve 8 gives 15 capped to 8, so the clip reaches 13
			// and the reserve 0.
			int addition = Mathf.Clamp(clipSize-oldammo,  clipSize - oldammo , ammo);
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
		
		IEnumerator<float> flashthemuzzle()
		{
			// Shows the flash at a random roll for 0.05 seconds, then hides it.
			muzzle.transform.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0f,360f));
			muzzle.gameObject.SetActive(true);
			yield return Timing.WaitForSeconds(0.05f);
			muzzle.gameObject.SetActive(false);
		}
		
		IEnumerator<float> setThrowGrenade()
		{
			// Retracting the weapon for half a second keeps it out of the way while the thrower
			// object runs its throwstuff message, then aiming is allowed again.
			retract = true;
			grenadethrower.gameObject.SetActive(true);
			grenadethrower.gameObject.SendMessage("throwstuff");
			yield return Timing.WaitForSeconds(0.5f);
			retract = false;
			canaim = true;
			grenadethrower.gameObject.SetActive(false);
		}
		
		void pickAmmo(int inventoryAmmo)
		{
			// Replaces the reserve with the inventory's count rather than adding to it.
			ammo = inventoryAmmo;
			inventory.UpdateCurrentWeaponAmmo(ammo);
		}
		
		IEnumerator<float> doguard()
		{
			// No guard or unguard clip plays during a reload, so the visible pose may not match
			// isguarding until the next change.
			if(isguarding)
			{
				if(false == isreloading)
				{
					if(HasAuthorityToUse)
					{
						// The state change is reported to the selector only by the player with
						// authority, while the clip plays for every copy.
						inventory.StateChangeTrigger("Shield");
					}
					myanimation.Play(guardAnim.name);
					yield return Timing.WaitForSeconds(myanimation[guardAnim.name].length);
				}
			}
			else
			{
				if(false == isreloading)
				{
					if(HasAuthorityToUse)
					{
						inventory.StateChangeTrigger("UnShield");
					}
					myanimation.Play(unguardAnim.name);
					yield return Timing.WaitForSeconds(myanimation[unguardAnim.name].length);
				}
			}
		}

		public void ThrowGrenade()
		{
			inventory.ThrowGrenade();
			Timing.RunCoroutine(setThrowGrenade());
		}
		public bool HasAuthorityToUse{ get; set; }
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
		/// The list is read by position: Animation first, then shell spawn point, then muzzle; a
		/// missing entry or a component of another type throws on the cast.
		/// </summary>
		public void SetReferences(List<Component> references)
		{
			myanimation = (Animation)references[0];
			shellPos = (Transform)references[1];
			muzzle = (Transform)references[2];
		}
	}
}
