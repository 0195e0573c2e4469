/*
 * Animates a tutorial arrow image back and forth: on enable it waits animationDelay, then a
 * LeanTween ping-pong moves it toward destinationPosition over animationSpeed seconds per leg.
 * Disabling cancels the tween and puts the image back at startingPosition.
 */
using torrelio.ui.mazemilitia;
using MovementEffects;
using UnityEngine;
using UnityEngine.UI;
using Ixnenor.MazeMilitia.Gameplaycode;

namespace torrelio.ui.mazemilitia {
    
    public class TutorialArrowAnimation : MonoBehaviour
    {
        public Image image;
        public float animationDelay, loopDelay, animationSpeed;
        public Vector3 startingPosition, destinationPosition;

        public LTDescr _arrowLTDescr;

        void OnEnable()
        {
            ArrowAnimationStart();
        }

        private void OnDisable()
        {
            if (_arrowLTDescr != null)
            {
                // Cancelling by uniqueId stops only this arrow's tween; the reset below makes each
                // enable start from the same spot.
                LeanTween.cancel(_arrowLTDescr.uniqueId);
                _arrowLTDescr = null;
            }

            image.transform.localPosition = startingPosition;
        }

        void ArrowAnimationStart()
        {
            this.InvokeAction(() =>
            {
                ArrowAnimation();
            }, animationDelay);
        }

        public void ArrowAnimation()
        {
            _arrowLTDescr = LeanTween.move(image.GetComponent<RectTransform>(), destinationPosition, animationSpeed).
                setEase(LeanTweenType.linear).setLoopPingPong(5000).setOnComplete(() =>
            {
                _arrowLTDescr = null;
            });
        }

    }
    
}
