/*
 * On each collision, plays the casing's collision sound at its position unless that sound is
 * already playing.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class BasicShellCasing : ShellCasingBase
    {
        [SerializeField]
        private string _collisionSoundName;

        protected void OnCollisionEnter(Collision col)
        {
            AudioManager.Instance.PlaySFXIfNotPlaying(_collisionSoundName, myTransform);
        }
    }
}
