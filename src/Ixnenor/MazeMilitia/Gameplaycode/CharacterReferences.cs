/*
 * Holds transform and animator references for one character model; each time it is enabled it
 * registers itself with the PlayerViewManager on itself or a parent, and enabling it with no such
 * component throws.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class CharacterReferences : MonoBehaviour
    {
        public Transform myTransform;
        public Transform cameraTransform;
        public Animator weaponRootAnimator;
        public Animator playerAnimator;
        
        private void Awake()
        {
            myTransform = transform;
        }

        private void OnEnable()
        {
            var playerViewManager = GetComponentInParent<PlayerViewManager>();
            playerViewManager.SetCurrentCharacterReferences(this);
        }
    }
}
