/*
 * Sets up a melee weapon's hit stats on a shared ray firer, then turns the owner's per-frame input
 * flags into swings and grenade throws. Awake registers the weapon with WeaponCommonProperties and
 * caches the animation controller, firer and player controller. Start then calls onstart, which
 * loads the hit stats into the firer and finds the weaponselector inventory, so Update depends on
 * onstart having run. A swing fires a random animation trigger and casts the melee ray 0.3 s later
 * through a MovementEffects coroutine. A throw shows the grenade thrower for 0.5 s.
 */
using MovementEffects;
using System.Collections.Generic;
using UnityEngine;
using Ixnenor.MazeMilitia.MazeGeneration;
namespace Ixnenor.MazeMilitia.Gameplaycode
{
	public class flashlightThirdPerson : MonobehaviorBase, IWeaponFunctions
	{
		public float speed = 2f;
		public float normalFOV = 65f;
		public float weaponnormalFOV = 32f;
		public float idleAnimSpeed = 0.4f;
		public float inaccuracy = 0.02f;
		public float force = 500f;
		public float damage = 50f;
		public float range = 2f;
		public float runXrotation = 20f;
		public Vector3 runposition = Vector3.zero;
		public Vector3 normalposition;
		public Transform player;
		public Vector3 retractPos;
		private bool retract;
		public Camera weaponcamera;
		public Transform rayfirer;
		public Transform grenadethrower;
		private Vector3 wantedrotation;
		public float runYrotation;
		private raycastfire weaponfirer;
		private weaponselector inventory;
		private playercontroller playercontrol;
		private Animation myanimation;
		private ThirdPersonAnimationController thirdPersonAnimationController;
		private Vector3 startingLocalRotation;
		private readonly int _trooperFireHash = Animator.StringToHash("ChestLayer.trooperFire");
		private readonly int _trooperReloadHash = Animator.StringToHash("ChestLayer.trooperReload");
		private AnimatorStateInfo _currentAnimatorStateInfo;

		public bool FireInput { get; set; }

		public bool ReloadInput { get; set; }

		public bool ThrowGrenadeInput { get; set; }

		public bool AimInput { get; set; }

		private void Awake()
		{
			WeaponCommonProperties weaponCommonProperties = GetComponent<WeaponCommonProperties>();
			weaponCommonProperties.Damage = damage;
			weaponCommonProperties.RegisterWeaponFunctions(this, false);
			normalposition = myTransform.localPosition;
			retractPos = normalposition;
			runposition = normalposition;
			// Both FOV fields are overwritten from the rayfirer's camera, so inspector values for
			// them have no effect.
			normalFOV = rayfirer.GetComponent<Camera>().fieldOfView;
			weaponnormalFOV = rayfirer.GetComponent<Camera>().fieldOfView;
			if (player == null)
			{
				player = myTransform.root;
			}
			thirdPersonAnimationController = GetComponentInParent<ThirdPersonAnimationController>();
			weaponfirer = rayfirer.GetComponent<raycastfire>();
			playercontrol = player.GetComponent<playercontroller>();
		}

		private void Start()
		{
			onstart();
			startingLocalRotation = myTransform.localEulerAngles;
		}

		private void SetRuntimeAnimatorController()
		{
			if (thirdPersonAnimationController != null)
			{
				thirdPersonAnimationController.SetDefaultRuntimeAnimatorController();
			}
		}

		private void OnEnable()
		{
			SetRuntimeAnimatorController();
		}

		private void OnDisable()
		{
		}

		private void Update()
		{
			if (!HasAuthorityToUse)
			{
				return;
			}
			// Needs at least one grenade and more than 1 s since the last throw. For example,
			// after a throw at 10.0 s, a request at 10.8 s is refused and one at 11.1 s is
			// allowed. The timestamp is stored before the throw starts.
			if (ThrowGrenadeInput && inventory.grenade > 0 && Time.timeSinceLevelLoad > inventory.lastGrenade + 1f)
			{
				inventory.lastGrenade = Time.timeSinceLevelLoad;
				ThrowGrenade();
			}
			if (FireInput)
			{
				fire();
			}
			// Flags are cleared every frame, so a caller must set them again on each frame it
			// wants an action.
			FireInput = false;
			ReloadInput = false;
			ThrowGrenadeInput = false;
			AimInput = false;
		}

		private void onstart()
		{
			retract = false;
			// doNormal also runs onstart, so the firer reference is fetched here if it has not
			// been cached yet.
			if (weaponfirer == null)
			{
				weaponfirer = rayfirer.GetComponent<raycastfire>();
			}
			weaponfirer.Inaccuracy = inaccuracy;
			weaponfirer.damage = damage;
			weaponfirer.Range = range;
			weaponfirer.force = force;
			weaponfirer.projectilecount = 1;
			if (inventory == null)
			{
				inventory = player.GetComponent<weaponselector>();
			}
			inventory.ShowAim(false);
			AudioManager.Instance.PlaySFX("switchweapon", myTransform, 100f);
		}

		public void fire()
		{
			// Reads animator layer 1. While it is in the trooperFire or trooperReload state, a new
			// swing is ignored, so a swing already playing is not restarted.
			_currentAnimatorStateInfo = (thirdPersonAnimationController != null) ? thirdPersonAnimationController.animator.GetCurrentAnimatorStateInfo(1) : default(AnimatorStateInfo);
			if ((_currentAnimatorStateInfo.fullPathHash == _trooperFireHash || _currentAnimatorStateInfo.fullPathHash == _trooperReloadHash) && HasAuthorityToUse)
			{
				return;
			}
			inventory.FireWeapon();
			AudioManager.Instance.PlaySFX("Melee", myTransform, 100f);
			if (thirdPersonAnimationController != null)
			{
				string text = string.Empty;
				// The int overload of Random.Range excludes its upper bound, so it returns 0 or 1.
				// A 0 picks "Fire" and a 1 picks "Reload", giving an even chance of each swing
				// animation.
				text = ((UnityEngine.Random.Range(0, 2) != 0) ? "Reload" : "Fire");
				thirdPersonAnimationController.SetTrigger(text);
			}
			// The melee ray is cast 0.3 s after the animation trigger, not at once.
			Timing.RunCoroutine(firedelayed(0.3f));
		}

		public void doRetract()
		{
		}

		public void doNormal()
		{
			retract = false;
			onstart();
		}

		private IEnumerator<float> firedelayed(float waitTime)
		{
			yield return Timing.WaitForSeconds(waitTime);
			weaponfirer.fireMelee();
		}

		private IEnumerator<float> setThrowGrenade()
		{
			// retract stays true only for the 0.5 s the thrower object is active.
			retract = true;
			grenadethrower.gameObject.SetActive(true);
			if (thirdPersonAnimationController != null)
			{
				thirdPersonAnimationController.SetTrigger("GT");
			}
			grenadethrower.gameObject.SendMessage("throwstuff");
			yield return Timing.WaitForSeconds(0.5f);
			retract = false;
			grenadethrower.gameObject.SetActive(false);
		}

		public void reload()
		{
		}

		public void ThrowGrenade()
		{
			// The inventory handles the grenade itself; the coroutine only drives the thrower
			// object and the animation.
			inventory.ThrowGrenade();
			Timing.RunCoroutine(setThrowGrenade());
		}

		public void UpdateAmmoCount(int currentAmmo, int totalAmmo)
		{
		}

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
			// Only the field changes here. raycastfire keeps its old damage until onstart runs
			// again from Start or doNormal.
			damage = damageReceived;
		}

		public void UpdateClipSize(int clipSizeReceived)
		{
		}

		public void SetReferences(List<Component> references)
		{
		}
	}
}
