/*
 * Animates a three-image dot arrow as a travelling highlight. After animationDelay, a MEC
 * coroutine enlarges image[2], then image[1], then image[0] to scale, holding each for
 * animationSpeed seconds. It then resets all three and waits loopDelay before repeating. The
 * coroutine handle is kept so OnDisable can kill the loop, and enabling the component again
 * schedules a fresh start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Ixnenor.MazeMilitia.Gameplaycode;
using MovementEffects;
namespace torrelio.ui.mazemilitia
{
    /// <summary>
    /// Dot Arrow Animation for the tutorial.
    /// </summary>
    public class TutorialDotArrowAnimation : MonoBehaviour
    {
        #region public members
        public Image[] image;
        /// <summary>
        /// animationDelay
        /// </summary>
        public float animationDelay;
        /// <summary>
        /// loopDelay
        /// </summary>
        public float loopDelay;
        /// <summary>
        /// animationSpeed
        /// </summary>
        public float animationSpeed;
        /// <summary>
        /// scale
        /// </summary>
        public float scale;
        #endregion
        #region private members
        public CoroutineHandle coroutineHandle;
        #endregion

        #region callbacks
        private void OnEnable()
        {
            DotArrowAnimationStart();
        }
        private void OnDisable()
        {
            Timing.KillCoroutines(coroutineHandle);
        }
        #endregion
        #region public methods
        private void DotArrowAnimationStart()
        {
            this.InvokeAction(() => { coroutineHandle = Timing.RunCoroutine(StartDotArrowAnimation()); }, animationDelay);
        }
        private IEnumerator<float> StartDotArrowAnimation()
        {
            // The loop has no exit and ends only when OnDisable kills the handle. With
            // animationSpeed 0.2 and loopDelay 1, one pass lasts 0.6 + 1 = 1.6 seconds.
            while (true)
            {
                AnimationManager(1, 1, scale);
                yield return Timing.WaitForSeconds(animationSpeed);
                AnimationManager(1, scale, 1);
                yield return Timing.WaitForSeconds(animationSpeed);
                AnimationManager(scale, 1, 1);
                yield return Timing.WaitForSeconds(animationSpeed);
                AnimationManager(1, 1, 1);
                yield return Timing.WaitForSeconds(loopDelay);
            }
        }
        /// <summary>
        /// The arguments map to image[0], image[1] and image[2] in that order, so the array needs
        /// at least three entries; the null check covers only an unassigned array.
        /// </summary>
        private void AnimationManager(float first, float second, float third)
        {
            if (image != null)
            {
                image[0].transform.localScale = Constants.vector3One * first;
                image[1].transform.localScale = Constants.vector3One * second;
                image[2].transform.localScale = Constants.vector3One * third;
            }
        }
        #endregion

    }
}
