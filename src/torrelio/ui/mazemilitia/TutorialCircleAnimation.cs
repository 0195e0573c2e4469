/*
 * Loops a pulse effect on one UI image. It scales the image linearly to scale over animationSpeed
 * seconds, fades it out over alphaSpeed, snaps it back to Constants.vector3One, fades it in again,
 * and then queues the next cycle through InvokeAction with loopDelay. Enabling the component
 * starts the loop, and disabling it cancels whichever LeanTween stage is live. With animationSpeed
 * 1 and alphaSpeed 0.5, each cycle tweens for 2 seconds before the loopDelay wait.
 */
using UnityEngine;
using UnityEngine.UI;
using Ixnenor.MazeMilitia.Gameplaycode;
using static LeanTween;

namespace torrelio.ui.mazemilitia
{
    /// <summary>
    /// Circle Animation for Mainmenu.
    /// </summary>
    public class TutorialCircleAnimation : MonoBehaviour
    {
        #region public members
        public Image image;
        /// <summary>
        /// animationDelay
        /// </summary>
        public float animationDelay ;
        /// <summary>
        /// loopDelay
        /// </summary>
        public float loopDelay;
        /// <summary>
        /// animationSpeed
        /// </summary>
        public float animationSpeed;
        /// <summary>
        /// alphaSpeed
        /// </summary>
        public float alphaSpeed;
        /// <summary>
        /// scale
        /// </summary>
        public float scale;
        #endregion
        #region private members
        /// <summary>
        /// Each handle is set when its tween starts and nulled in that tween's own completion
        /// callback, so a non-null value means the stage is still running and OnDisable has
        /// something to cancel.
        /// </summary>
        public LTDescr _TDescr;
        public LTDescr lphaIncrease;
        public LTDescr lphaDecrease;
        #endregion

        #region callbacks
        private void OnEnable()
        {
            CircleAnimationStart();
        }
        private void OnDisable()
        {
            if (_TDescr != null)
            {
                LeanTween.cancel(_TDescr.uniqueId);
                _TDescr = null;
            }
            if (lphaDecrease != null)
            {
                LeanTween.cancel(lphaDecrease.uniqueId);
                lphaDecrease = null;
            }
            if (lphaIncrease != null)
            {
                LeanTween.cancel(lphaIncrease.uniqueId);
                lphaIncrease = null;
            }
        }
        #endregion
        #region public methods
        private void CircleAnimationStart()
        {
            // Only the first cycle waits animationDelay; every later cycle is queued from the end
            // of the previous one with loopDelay.
            this.InvokeAction(() => { CircleAnimation(); }, animationDelay);
        }
        public void CircleAnimation()
        { 
            _TDescr= LeanTween.scale(image.gameObject, Constants.vector3One * scale, animationSpeed).setEase(LeanTweenType.linear).setOnComplete(() =>
            {
                lphaDecrease = LeanTween.alpha(image.GetComponent<RectTransform>(), 0, alphaSpeed).setEase(LeanTweenType.linear).setOnComplete(() =>
                {
                    // Scale is reset while alpha is 0, after the fade-out finishes, so the jump
                    // back to normal size is not visible.
                    image.transform.localScale = Constants.vector3One;
                    lphaIncrease = LeanTween.alpha(image.GetComponent<RectTransform>(), 1, alphaSpeed).setEase(LeanTweenType.linear).setOnComplete(() =>
                    {
                        this.InvokeAction(() => { CircleAnimation(); }, loopDelay);
                        lphaIncrease = null;
                    });
                    lphaDecrease = null;
                });
                _TDescr = null;
            });
        }
        #endregion

    }


}
