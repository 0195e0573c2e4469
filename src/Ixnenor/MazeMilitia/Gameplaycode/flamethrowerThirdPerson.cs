/*
 * The flamethrower on the third-person character: the same flame, fuel and damage zone as the
 * first-person flamethrower, shown by the character's Animator, and registered for the other
 * players' copies, which light and put out the flame on the "Fire"/"StopFire" states.
 */
namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class flamethrowerThirdPerson : flamethrower
    {
        private ThirdPersonAnimationController _thirdPersonAnimationController;

        protected override bool IsFirstPerson
        {
            get
            {
                return false;
            }
        }

        protected override void Awake()
        {
            _thirdPersonAnimationController = GetComponentInParent<ThirdPersonAnimationController>();
            base.Awake();
        }

        protected override void OnEnable()
        {
            if (_thirdPersonAnimationController != null)
            {
                _thirdPersonAnimationController.SetDefaultRuntimeAnimatorController();
            }
            base.OnEnable();
        }

        protected override void PlayFlameAnimation(bool burning)
        {
            if (burning && _thirdPersonAnimationController != null)
            {
                _thirdPersonAnimationController.SetTrigger(FireTrigger);
            }
        }
    }
}
