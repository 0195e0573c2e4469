/*
 * One kill-feed row holding the shooter name, victim name and weapon image, and it drops its
 * sprite reference when destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class DeadInformation : MonoBehaviour
    {
        public Transform myTransform;
        public Text shooterPlayerNameText;
        public Text victimPlayerNameText;
        public Image gunUsedByShooteImage;

        void OnDestroy()
        {
            if (gunUsedByShooteImage != null)
            {
                gunUsedByShooteImage.sprite = null;
            }
        }
    }
}
