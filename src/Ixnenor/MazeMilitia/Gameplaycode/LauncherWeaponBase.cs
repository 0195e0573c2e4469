/*
 * Turns a launcher shot into pooled projectiles, muzzle flashes and shell casings from the shared
 * "Bullet" pool, and tracks ammo. Fire, reload and misfire logic live in strategy objects held in
 * the behaviour fields. The fire strategy calls SetAmmoTarget and then
 * SetBulletDirectionAndPosition to fix the spawn pose; Shoot then spends one round before
 * SpawnAllObjects creates the projectiles, flash, casing and sound. The barrel point chosen by the
 * pose step is shared by the flash and casing steps, and every Ammo change notifies the UI through
 * ammoUiUpdateCommand.
 */
using PathologicalGames;
using System;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class LauncherWeaponBase : WeaponBase
    {
        public bool OnActive;
        public bool OnScreenAiming;
        public Transform[] MissileOuter;
        public GameObject Missile;
        public bool InfinityAmmo;
        public bool ShowHUD;
        public bool ShowCrosshair;
        public Texture2D CrosshairTexture;
        public Texture2D TargetLockOnTexture;
        public Texture2D TargetLockedTexture;
        public bool Seeker;
        public GameObject Shell;
        public Transform[] ShellOuter;
        public GameObject Muzzle;
        public string fireSoundName;
        public string reloadSoundName;

        public int weaponDamage;
        public float Spread = 1f;
        public float ForceShoot = 8000f;
        public int NumBullet = 1;
        public int AmmoMax = 10;
        public float ReloadTime = 1f;
        public int MaxAimRange = 10000;
        public float DistanceLock = 200f;
        public float TimeToLock = 2f;
        public float AimDirection = 0.8f;
        [HideInInspector]
        public bool Reloading;
        [HideInInspector]
        public float ReloadingProcess;
        public float ShellLifeTime = 4f;
        public int ShellOutForce = 300;
        public float MuzzleLifeTime = 2f;
        public Camera CurrentCamera;
        public LayerMask maskForOpponentDetectingRaycast;
        public GameObject weaponBloodEffectPrefab;

        [SerializeField]
        private int _ammo = 10;
        public int Ammo
        {
            get
            {
                return _ammo;
            }
                
            set
            {
                _ammo = value;
                // Every assignment through the property runs the UI command when one is set,
                // including the resets in Shoot. Writing _ammo directly, as Awake does, skips the
                // command.
                if (ammoUiUpdateCommand != null)
                    ammoUiUpdateCommand.Execute();
            }
        }

        [HideInInspector]
        public Vector3 AimPoint;
        [HideInInspector]
        public GameObject AimObject;

        protected float timetolockcount;

		public IReloadBehaviour reloadBehaviour;
		public IMissFireBehaviour missFireBehaviour;
		public IFireBehaviour fireBehaviour;
		public ICommand ammoUiUpdateCommand;

		protected float nextFireTime;
		public bool isSelfHitActive = true;
		protected GameObject target;
		protected Vector3 torqueTemp;
		protected float reloadTimeTemp;
		protected AudioSource audioSource;
        protected SpawnPool bulletPool;
		/// <summary>
		/// Index of the next MissileOuter point to fire from. SetBulletDirectionAndPosition
		/// advances it and wraps it to 0, so with 3 points the shots go 0, 1, 2, 0.
		/// </summary>
		public int currentOuter;
		private int firedOuter;
		public Vector3 missileposition;
		protected Vector3 _bulletDirection;
        public Quaternion missileRotation;

        protected void rayAiming()
        {
            if (OnScreenAiming)
                ScreenAiming();
            else
                DirectAiming();
        }

        protected virtual void ScreenAiming()
        {
            if (CurrentCamera)
            {
                Ray ray = CurrentCamera.ScreenPointToRay(Input.mousePosition);
                RaycastHit raycastHit;
                if (Physics.Raycast(ray, out raycastHit, MaxAimRange))
                {
                    // A hit updates the aim unless the collider carries the projectile prefab's
                    // tag. Such a hit leaves AimPoint and AimObject as they were.
                    if (Missile == null || !raycastHit.collider.CompareTag(Missile.tag))
                    {
                        AimPoint = raycastHit.point;
                        AimObject = raycastHit.collider.gameObject;
                    }
                }
                else
                {
                    // With no hit, aim at the farthest point along the ray, MaxAimRange units out
                    // (10000 by default), and clear the aimed object.
                    AimPoint = ray.origin + ray.direction * MaxAimRange;
                    AimObject = null;
                }
            }
        }

        protected virtual void DirectAiming()
        {
            RaycastHit hit;
            // Follows the same rules as ScreenAiming, but the ray starts at this weapon and runs
            // along its forward axis rather than through the mouse position.
            if (Physics.Raycast(myTransform.position, myTransform.forward, out hit, MaxAimRange))   
            {
                if (Missile == null || !hit.collider.CompareTag(Missile.tag))
				{
					AimPoint = hit.point;
                    AimObject = hit.collider.gameObject;
                }
            }
            else
			{
				AimPoint = myTransform.position + (myTransform.forward * MaxAimRange);
                AimObject = null;
            }
        }

        protected virtual void Unlock()
        {
            timetolockcount = Time.time;
            target = null;
        }

		public bool HasEnoughAmmo()
		{
			return _ammo > 0 ? true : false;
		}

		public void Awake()
		{
			// Each weapon instance starts with a full magazine. The serialized _ammo value is
			// overwritten here without running the UI command.
			_ammo = AmmoMax;
		}

		public virtual void Start()
		{
			// With self hits off, the owner's root tag joins the ignore list that SpawnAmmo later
			// hands to every projectile.
			if (!isSelfHitActive)
				IgnoreTag.Add(myTransform.root.tag);

            // A pool named "Bullet" must exist before Start runs, because projectiles, muzzle
            // flashes and casings all come from it.
            bulletPool = PoolManager.Pools["Bullet"];

			if (!Owner)
				Owner = myTransform.root.gameObject;

			if (!audioSource)
			{
				audioSource = GetComponent<AudioSource>();
				
				if (!audioSource)
					audioSource = gameObject.AddComponent<AudioSource>();
			}
		}

		public virtual void FireAmmo()
		{

		}

		public virtual void FillWeaponMagazine()
		{

		}

		public virtual void SetAmmoTarget(Vector3 bulletDirection)
		{
			_bulletDirection = bulletDirection;
		}

		public void SetBulletDirectionAndPosition()
		{
			missileposition = myTransform.position;
			missileRotation = myTransform.rotation;

			// With no barrel points, the weapon's own position and rotation from above are kept.
			// Otherwise the projectile leaves the current point, faces the target passed to
			// SetAmmoTarget, and the index moves on.
			if(MissileOuter.Length > 0)
			{
				missileRotation = Quaternion.LookRotation(_bulletDirection - MissileOuter[currentOuter].position);
				missileposition = MissileOuter[currentOuter].position;
				firedOuter = currentOuter;
				
				currentOuter += 1;
				
				if(currentOuter >= MissileOuter.Length)
					currentOuter = 0;
			}
		}

        public virtual void Shoot()
        {
            // Infinite ammo pins Ammo at 1 twice: before the check, so the shot is allowed, and
            // after the decrement, so the magazine never reads empty.
            if (InfinityAmmo)
                Ammo = 1;

            if (Ammo > 0)
            {
                torqueTemp = TorqueSpeedAxis;
                Ammo -= 1;

                if (InfinityAmmo)
                    Ammo = 1;

                SpawnAllObjects();
            }
        }

		public virtual void SpawnAllObjects()
		{
			SpawnAmmo();
			SpawnMuzzle();
			SpawnShell();

			PlayFireSound();
		}

		public virtual void PlayFireSound()
		{
			AudioManager.Instance.PlaySFX(fireSoundName, myTransform);
		}

		public virtual void SpawnShell()
		{
			if(Shell)
			{
				Transform t = myTransform;
				
				// Casings come out of the current ShellOuter point when any are set, otherwise
				// from the weapon itself. Because ShellOuter is indexed by the same barrel index
				// as MissileOuter, it needs at least as many entries.
				if(ShellOuter.Length > 0)
					t = ShellOuter[firedOuter];	

				GameObject cloneShell = bulletPool.Spawn(Shell, t.position, UnityEngine.Random.rotation).gameObject;

                // Only a casing with a Rigidbody is pushed, by ShellOutForce (300 by default)
                // along the exit point's forward axis.
                if (cloneShell.GetComponent<Rigidbody>())
                    cloneShell.GetComponent<Rigidbody>().AddForce(t.forward * ShellOutForce);
			}	
		}

		public virtual void SpawnMuzzle()
		{
			if(Muzzle)
			{
				GameObject muzzleEffect = bulletPool.Spawn(Muzzle, missileposition, missileRotation).gameObject;
				
				// The flash is parented so that it follows the weapon, or a barrel point when
				// there are any, as the weapon moves.
				muzzleEffect.transform.parent = myTransform;
				
				if(MissileOuter.Length>0)
                {
                    muzzleEffect.transform.parent = MissileOuter[firedOuter];
                }
			}
		}
		
		public virtual void SpawnAmmo()
		{
			// One shot spawns NumBullet projectiles, each with its own random jitter, while Shoot
			// spends only one round of Ammo.
			for(int i = 0; i < NumBullet; i ++)
			{
				if(Missile)
				{
					// Each axis gets a random offset between -Spread and Spread, divided by 100.
					// With the default Spread of 1, that adds at most 0.01 per axis to the
					// projectile's forward vector.
					Vector3 directionRnd = new Vector3(
                                                        UnityEngine.Random.Range(-(Spread), Spread), 
                                                        UnityEngine.Random.Range(-(Spread), Spread),
                                                        UnityEngine.Random.Range(-(Spread), Spread)
                                                        ) / 100;

					GameObject tempMissile = bulletPool.Spawn(Missile, missileposition, missileRotation).gameObject;
			
					tempMissile.transform.forward += directionRnd;
					
					DamageBase tempMissileDmg = tempMissile.GetComponent<DamageBase>();
			
					if(tempMissileDmg)
					{
						DebugHelper.Log("Spawning from : "+ weaponName, GetType().Name);
						
						tempMissileDmg.Owner = Owner;
						tempMissileDmg.TargetTag = TargetTag;
						tempMissileDmg.IgnoreTag = IgnoreTag;
						// Adds the weapon's damage on top of what the projectile already has.
						// BulletDamage resets its damage to minDamage on enable, so for bullets
						// the bonus does not pile up across pool reuses.
						tempMissileDmg.damage += weaponDamage;
                        tempMissileDmg.bloodEffect = weaponBloodEffectPrefab;
                    }

					AmmoBase tempAmmoScript = tempMissile.GetComponent<AmmoBase>();

					if(tempAmmoScript)
					{
						tempAmmoScript.Owner = Owner;
						tempAmmoScript.Target = target;
						tempAmmoScript.TargetTag = TargetTag;
						tempAmmoScript.IgnoreTag = IgnoreTag;
                        tempAmmoScript.RigidbodyProjectile = RigidbodyProjectile;
                    }
					
					if(RigidbodyProjectile)
					{
						// A physics projectile inherits the owner's velocity when the owner has a
						// Rigidbody. It then gets a one-off push of ForceShoot (8000 by default)
						// along its jittered forward axis.
						if (tempAmmoScript && tempAmmoScript.myBody) {

                            if (Owner != null && Owner.GetComponent<Rigidbody>())
                            {
                                tempAmmoScript.myBody.velocity = Owner.GetComponent<Rigidbody>().velocity;
                            }

                            tempAmmoScript.myBody.AddForce(tempAmmoScript.myTransform.forward * ForceShoot);
						}
					}
				}
			}
		}
	}
}
