/*
 * Shows a reload progress fill that grows from empty to full over the reload time. It runs as a
 * MovementEffects coroutine, and any running fill is stopped and restarted when a new reload
 * begins. When the fill completes, the object hides itself and reports back to the PlayerUiManager
 * passed to Initialize. Death stops the fill early without that callback.
 */
using UnityEngine;
using UnityEngine.UI;
using MovementEffects;
using System.Collections.Generic;
using System.Collections;
using Ixnenor.MazeMilitia.Gameplaycode;



namespace Ixnenor.MazeMilitia.Gameplaycode{    
    public class ReloadingIndicatorUI : MonoBehaviour
    {
        public Image reloadFillImage;
        PlayerUiManager _playerUiManager;
        CoroutineHandle _reloadingAnimator;
        public bool showReloadingAnim = true;

        public void Initialize(PlayerUiManager playerUiManager){
            _playerUiManager =  playerUiManager;
        }

        public void StopReloadingAnimation()
        {
            Timing.KillCoroutines(_reloadingAnimator);
        }

        public void StartReloading(float time)
        {
            if (showReloadingAnim) {
                StopReloadingAnimation ();
                _reloadingAnimator = Timing.RunCoroutine (ReloadingAnimation (time));
            }
        }

        IEnumerator<float> ReloadingAnimation(float time)
        {
            gameObject.SetActive(true);
            reloadFillImage.fillAmount = 0;
            // i grows by deltaTime/time each frame, so a 2 s reload at 60 fps takes about 120
            // frames; a time of zero ends the loop after one frame.
            for (float i = 0; i < 1; i+= Time.deltaTime/time)
            {
                reloadFillImage.fillAmount = FastImplementations.Lerp( 0, 1, i);
                yield return 0;
            }
            gameObject.SetActive(false);
            _playerUiManager.ReloadCompleted ();
        }


        public void OnLocalPlayerDied(){
            StopReloadingAnimation();
            gameObject.SetActive(false);
        }
    }
}
