/*
 * The pulse pistol on the third-person character: the same shots, reloads and usage count as the
 * first-person pulser, shown by the character's Animator ("Fire", "GT") and registered for the
 * other players' copies.
 */
namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class pulserThirdPerson : pulser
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

        protected override void PlayFireAnimation()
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
