/*
 * Drives a knife held by a third-person character. On enable it swaps the character's animator
 * controller for the knife one, and on disable it restores the saved controller. Each frame, the
 * copy with authority reads one-shot input flags and routes them to a grenade throw, a stance
 * switch or a swing. A swing sets a random hit trigger and lands the melee hit through raycastfire
 * 0.3 seconds later, and only while animator layer 1 is in a knife stance state. Stance changes go
 * out through weaponselector and arrive on other copies at TriggerMethod, which runs the same
 * switch without sending it again.
 */
using UnityEngine;
using MovementEffects;
using System.Collections;
using System.Collections.Generic;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class knifeThirdPerson : MonobehaviorBase, IWeaponFunctions
    {
        public float speed = 2f;
        public Vector3 normalposition;
        public float normalFOV = 65f;
        public float weaponnormalFOV = 32f;
        public Transform player;
        /// <summary>
        /// True for stance A. SwitchToA, SwitchToB and onstart set it, and fire and doswitch check
        /// it together with the animator's current state.
        /// </summary>
        private bool isA = true;
        public AnimationClip[] fireAnimsA;
        public AnimationClip[] fireAnimsB;
        public AnimationClip hideA;
        public AnimationClip hideB;
        public AnimationClip readytoA;
        public AnimationClip readytoB;
        public AnimationClip switchA;
        public AnimationClip switchB;

        public float fireAnimSpeed = 1.1f;
        public float inaccuracy = .02f;
        public float force = 500;
        public float damage = 50;
        public float range = 2f;

        
        public Vector3 retractPos;
        private bool retract;

        public Transform rayfirer;
        public Transform grenadethrower;


        private Vector3 wantedrotation;
        public float runYrotation = 0;
        public float runXrotation = 20f;

        public Vector3 runposition = Vector3.zero;


        private raycastfire weaponfirer;
        private weaponselector inventory;
        public Camera weaponcamera;
        playercontroller playercontrol;
        private Animation myanimation;
        private ThirdPersonAnimationController thirdPersonAnimationController;
        public RuntimeAnimatorController defaultRuntimeAnimatorController;
        public RuntimeAnimatorController knifeAnimatorController;
        private AnimatorStateInfo _currentAnimatorStateInfo;
        /// <summary>
        /// Full-path hashes of the two stance states, computed once so fire and doswitch can
        /// compare them with layer 1's current state.
        /// </summary>
        private int trooperKnifeSwitchA = Animator.StringToHash("ChestLayer.KnifeSwitchA");
        private int trooperKnifeSwitchB = Animator.StringToHash("ChestLayer.KnifeSwitchB");

        public RPGHelper aimHelper;

        private Vector3 startingLocalRotation;

        public bool FireInput { get; set; }
        public bool ReloadInput { get; set; }
        public bool ThrowGrenadeInput { get; set; }
        public bool AimInput { get; set; }

        void Awake()
        {
            // Registers this as the weapon's function handler and subscribes TriggerMethod, so
            // stance strings raised through stateChangeTrigger reach this copy.
            WeaponCommonProperties weaponProperties = GetComponent<WeaponCommonProperties>();
            weaponProperties.Damage = damage;
            weaponProperties.RegisterWeaponFunctions(this, false);
            weaponProperties.stateChangeTrigger += TriggerMethod;

            normalposition = myTransform.localPosition;
            retractPos = normalposition;

            runposition = normalposition;
            // Both FOV values come from the rayfirer camera, so any inspector values are
            // overwritten here.
            normalFOV = rayfirer.GetComponent<Camera>().fieldOfView;
            weaponnormalFOV = rayfirer.GetComponent<Camera>().fieldOfView;

            // Falls back to the hierarchy root, which must hold playercontroller and
            // weaponselector for the lookups below.
            if (player == null)
            {
                player = myTransform.root;
            }

            thirdPersonAnimationController = GetComponentInParent<ThirdPersonAnimationController>();
            weaponfirer = rayfirer.GetComponent<raycastfire>();
            playercontrol = player.GetComponent<playercontroller>();

            inventory = player.GetComponent<weaponselector>();
        }

        /// <summary>
        /// Saves the controller in use before the knife one replaces it, so OnDisable has something
        /// to restore.
        /// </summary>
        void GetDefaultRunTimeAnimatorController()
        {
            defaultRuntimeAnimatorController = thirdPersonAnimationController.overrideController;
        }

        void OnEnable()
        {
            // setThrowGrenade leaves this flag set, so clearing it here lets the next OnDisable
            // restore the default controller again.
            if (_isGrenadeThrowing)
            {
                _isGrenadeThrowing = false;
            }

            this.InvokeAction(ChangeAnimation, 0.05f);
        }

        void ChangeAnimation()
        {
            if (thirdPersonAnimationController != null)
            {
                // Skipping when the knife controller is already in place keeps the saved default
                // from being replaced by the knife controller itself.
                if (thirdPersonAnimationController.animator.runtimeAnimatorController
                    != knifeAnimatorController)
                {
                    GetDefaultRunTimeAnimatorController();                  
                    thirdPersonAnimationController.SetRuntimeAnimatorController(knifeAnimatorController);
                }
                
            }
        }

        void OnDisable()
        {
            // While the grenade flag is set, the knife controller stays in place after this is
            // disabled.
            if (thirdPersonAnimationController != null && !_isGrenadeThrowing)
            {
                thirdPersonAnimationController.SetRuntimeAnimatorController(defaultRuntimeAnimatorController);
            }
        }

        void Start()
        {
            startingLocalRotation = myTransform.localEulerAngles;
            onstart();
        }

        void Update()
        {
            // Only the copy with authority reads input; other copies act through TriggerMethod or
            // through outside calls to fire.
            if(!HasAuthorityToUse)
            {
                return;
            }

            float thespeed = speed * Time.deltaTime;

            // Allows at most one throw per second. With lastGrenade at 10.0, a press at 10.8 is
            // ignored, and a press at 11.01 throws and stores 11.01.
            if (ThrowGrenadeInput == true && inventory.grenade > 0)
            {
                if (Time.timeSinceLevelLoad > inventory.lastGrenade + 1f)
                {
                    inventory.lastGrenade = Time.timeSinceLevelLoad;
                    ThrowGrenade();
                }

            }

            if (AimInput)
            {
                doswitch();
            }

            if (FireInput == true)
            {
                fire();
            }

            // Inputs are one-shot: they are cleared every frame, so each action needs its flag set
            // again.
            FireInput = false;
            ReloadInput = false;
            ThrowGrenadeInput = false;
            AimInput = false;
        }

        /// <summary>
        /// Copies this knife's stats into raycastfire and resets the stance to A. It runs from
        /// Start and again from doNormal, and it fetches the firer itself if Awake has not set it.
        /// </summary>
        private void onstart()
        {
            retract = false;
            if (weaponfirer == null)
            {
                weaponfirer = rayfirer.GetComponent<raycastfire>();
            }
            weaponfirer.Inaccuracy = inaccuracy;
            weaponfirer.damage = damage;
            weaponfirer.Range = range;
            weaponfirer.force = force;
            weaponfirer.projectilecount = 1;
            inventory.InitCurrentWeaponAmmo(-1);
            inventory.ShowAim(false);
            

            AudioManager.Instance.PlaySFX("Melee", myTransform, 100f);
            isA = true;
        }

        public void fire()
        {
            // A swing happens only if layer 1's full-path hash matches one of the stance states;
            // in any other state the press does nothing.
            _currentAnimatorStateInfo = thirdPersonAnimationController.animator.GetCurrentAnimatorStateInfo(1);

            // A copy without authority skips the state check. In stance A it fires here and
            // returns, so the B branch cannot fire a second hit. If isA is false it falls through
            // to the B branch.
            if (_currentAnimatorStateInfo.fullPathHash == trooperKnifeSwitchA || !HasAuthorityToUse)
            {
                if (isA)
                {
                    inventory.FireWeapon();
                    AudioManager.Instance.PlaySFX("Melee", myTransform, 100f);
                    DebugHelper.Log("HItting Knife In  A Pose");
                    if (thirdPersonAnimationController != null)
                    {
                        // The integer Random.Range excludes its upper bound, so the result is 0 or
                        // 1 and hit1 or hit2 is picked evenly.
                        string animationName = Random.Range(0, 2) == 0 ? "hit1" : "hit2";
                        thirdPersonAnimationController.SetTrigger(animationName);
                    }
                    // The actual melee cast comes 0.3 seconds after the swing trigger.
                    Timing.RunCoroutine(firedelayed(0.3f));
                    return;
                }
            }

            if (_currentAnimatorStateInfo.fullPathHash == trooperKnifeSwitchB || !HasAuthorityToUse)
            {
                inventory.FireWeapon();
                AudioManager.Instance.PlaySFX("Melee", myTransform, 100f);

                DebugHelper.Log("HItting Knife In  B Pose");
                if (thirdPersonAnimationController != null)
                {
                    string animationName = Random.Range(0, 2) == 0 ? "hit1" : "hit2";
                    thirdPersonAnimationController.SetTrigger(animationName);
                }
                Timing.RunCoroutine(firedelayed(0.3f));
            }
        }

        public void doRetract()
        {
            
            // doRetract passes false here, and doNormal passes true before rerunning onstart to
            // reapply stats and stance A.
            if (aimHelper)
            {
                aimHelper.MaroVaroAvyo(false);
            }
        }

        public void doNormal()
        {
            if (aimHelper)
            {
                aimHelper.MaroVaroAvyo(true);
            }

            retract = false;
            onstart();
        }


        /// <summary>
        /// Runs under MEC's Timing, so the delay is counted by MEC rather than by a Unity
        /// coroutine.
        /// </summary>
        IEnumerator<float> firedelayed(float waitTime)
        {
            yield return Timing.WaitForSeconds(waitTime);
            weaponfirer.fireMelee();
        }

        //for Single A single B
        private void doswitch()
        {

            _currentAnimatorStateInfo = thirdPersonAnimationController.animator.GetCurrentAnimatorStateInfo(1);

            // From state A it goes to B only when isA agrees. From state B it always returns to A.
            // In any other state the press does nothing.
            if (_currentAnimatorStateInfo.fullPathHash == trooperKnifeSwitchA && isA)
            {
                SwitchToB();
            }
            else if (_currentAnimatorStateInfo.fullPathHash == trooperKnifeSwitchB)
            {
                SwitchToA();
            }
        }

        /// <summary>
        /// Marks the throw so OnDisable keeps the knife controller, fires the GT trigger and tells
        /// the thrower object to throw. After half a second it hides the thrower again, and retract
        /// is true only for that half second.
        /// </summary>
        IEnumerator<float> setThrowGrenade()
        {
            retract = true;
            
            grenadethrower.gameObject.SetActive(true);
            _isGrenadeThrowing = true;
            if (thirdPersonAnimationController != null)
            {
                thirdPersonAnimationController.SetTrigger("GT");
            }
            grenadethrower.gameObject.SendMessage("throwstuff");
            yield return Timing.WaitForSeconds(.5f);
            retract = false;
            grenadethrower.gameObject.SetActive(false);

        }

        void SwitchToA()
        {
            // Only the copy with authority broadcasts. When a remote copy runs this from
            // TriggerMethod, HasAuthorityToUse is false, so the change is not sent again.
            if (HasAuthorityToUse)
            {
                inventory.StateChangeTrigger("SwitchA");
            }
            if (thirdPersonAnimationController != null)
            {
                // SwitchToB sets this same bool to false, so true means stance A and false means
                // stance B.
                thirdPersonAnimationController.animator.SetBool("SwitchA", true);
            }
            AudioManager.Instance.PlaySFX("Melee", myTransform, 100f);
            isA = true;

        }

        void SwitchToB()
        {
            if (HasAuthorityToUse)
            {
                inventory.StateChangeTrigger("SwitchB");
            }
            if (thirdPersonAnimationController != null)
            {
                thirdPersonAnimationController.animator.SetBool("SwitchA", false);
            }
            AudioManager.Instance.PlaySFX("Melee", myTransform, 100f);
            isA = false;
        }

        public void reload()
        {

        }

        /// <summary>
        /// Receives stance strings through stateChangeTrigger; any other string is ignored.
        /// </summary>
        public void TriggerMethod(string trigger)
        {
            if (trigger.Equals("SwitchA"))
            {
                SwitchToA();
            }
            else if (trigger.Equals("SwitchB"))
            {
                SwitchToB();
            }
        }

        //for Grenade
        public void ThrowGrenade()
        {
            // inventory.ThrowGrenade runs first; the coroutine then starts the local animation and
            // the thrower object.
            inventory.ThrowGrenade();
            Timing.RunCoroutine(setThrowGrenade());
        }

        public void UpdateAmmoCount(int currentAmmo, int totalAmmo)
        {
        }

        public bool HasAuthorityToUse { get; set; }
        /// <summary>
        /// Set for each copy: true for the local player's character, false for the others.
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
        /// Only the field changes; raycastfire keeps its old damage until onstart copies the value
        /// again.
        /// </summary>
        public void UpdateDamage(float damageReceived)
        {
            damage = damageReceived;
        }

        public void UpdateClipSize(int clipSizeReceived)
        {

        }

        bool _isGrenadeThrowing;
        public void SetReferences(List<Component> references)
        {

        }
    }
}
