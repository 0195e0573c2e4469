/*
 * The molotov on the third-person character: the same throw, reload and usage count as the
 * first-person molotov, shown by the character's Animator ("Fire" on a throw, "GT" on a grenade
 * throw) and registered for the other players' copies.
 */
namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class molotovThirdPerson : molotov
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

        protected override void PlayThrowAnimation()
        {
            if (_thirdPersonAnimationController != null)
            {
                _thirdPersonAnimationController.SetTrigger("Fire");
            }
        }

        protected override void PlayGrenadeAnimation()
        {
            if (_thirdPersonAnimationController != null)
            {
                _thirdPersonAnimationController.SetTrigger("GT");
            }
        }
    }
}
