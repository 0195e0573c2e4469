/*
 * Eases the transform toward a set height and Y angle for a tutorial intro, then reports
 * completion to the tutorial gameplay. StartMethod runs CinematicEffect on the Timing scheduler
 * for about `time` seconds.
 */
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;
using torrelio.ui.mazemilitia;

namespace Ixnenor.MazeMilitia.Gameplaycode {
    public class TutorialCinematicCamera : MonobehaviorBase
    {
        public float targetHeight = 5.0f, targetRotation = 23.0f, time = 3.0f, smoother = 4.0f;

        public void StartMethod()
        {
            Timing.RunCoroutine(CinematicEffect());
        }

        IEnumerator<float> CinematicEffect()
        {
            Vector3 currentPosition = myTransform.position;
            Quaternion currentRotation = myTransform.rotation;

            Vector3 targetPosition = myTransform.position;
            targetPosition.y = targetHeight;

            Vector3 targetRotationAngles = myTransform.eulerAngles;
            targetRotationAngles.y = this.targetRotation;
            Quaternion targetRotation = Quaternion.Euler(targetRotationAngles);

            float i = 0.0f;
            while (i <= 1)
            {
                // Each frame covers deltaTime/smoother of the remaining gap, so motion slows near
                // the target and may not reach it; at 60 fps with smoother 4 that is 1/240 of the
                // gap per frame.
                myTransform.position = FastImplementations.V3Lerp(myTransform.position, targetPosition, Time.deltaTime / smoother);
                myTransform.rotation = Quaternion.Lerp(myTransform.rotation, targetRotation, Time.deltaTime / smoother);

                yield return 0;
                // The counter only ends the loop: with time 3 at 60 fps it grows by 1/180 per
                // frame, so the loop lasts about 180 frames.
                i += Time.deltaTime / time;
            }
            
            TutorialManager.Instance.tutorialGamePlay.CinematicEffectCompleted();
        }
    }
    
}
