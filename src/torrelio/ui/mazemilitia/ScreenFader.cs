/*
 * Fades a full-screen image in and back out around a transition and runs callbacks at three
 * points. The start callback fires when the fade-in begins. The mid callback fires once the screen
 * is fully covered. The end callback fires after the fade-out finishes. StartFadeInOut chains
 * FadeIn and then Fadeout, keeping each tween's handle so that a later call can cancel a run still
 * in progress. The first instance to wake becomes the static Instance.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace torrelio.ui.mazemilitia
{
    public class ScreenFader : MonoBehaviour
    {
        public Transform myTransform;
        public Image fadeInOutImage;
        public static ScreenFader Instance;

        private LTDescr _fadeInLtDescr;
        private LTDescr _fadeOutLtDescr;
        private bool _fadeInOutStarted;
        private Action _fadeInStartAction;
        private Action _fadeInCompleteAction;
        private Action _fadeOutCompleteAction;

        void SetActionValues(Action startAction = null, Action midAction = null, Action endAction = null)
        {
            // Restarting mid-run cancels whichever tween is still active, so two fades never fight
            // over the image alpha.
            if (_fadeInOutStarted)
            {
                if (_fadeInLtDescr != null)
                {
                    LeanTween.cancel(_fadeInLtDescr.uniqueId);
                    _fadeInLtDescr = null;
                }
                if (_fadeOutLtDescr != null)
                {
                    LeanTween.cancel(_fadeOutLtDescr.uniqueId);
                    _fadeOutLtDescr = null;
                }
            }
            // Callbacks are combined with +=, not replaced. Callbacks from a cancelled run that
            // had not fired yet are kept and fire together with the new ones.
            _fadeInStartAction += startAction;
            _fadeInCompleteAction += midAction;
            _fadeOutCompleteAction += endAction;
        }

        public void StartFadeInOut(float fadeInTime = 0.5f, float fadeOutTime = 0.5f, Action startAction = null, Action midAction = null, Action endAction = null)
        {
            SetActionValues(startAction, midAction, endAction);
            _fadeInOutStarted = true;
            // Each stored callback is cleared right after it runs, so it fires once per run.
            _fadeInLtDescr = FadeIn(fadeInTime, () =>
            {
                if (_fadeInStartAction != null)
                {
                    _fadeInStartAction();
                    _fadeInStartAction = null;
                }
            }, () =>
            {
                if (_fadeInCompleteAction != null)
                {
                    _fadeInCompleteAction();
                    _fadeInCompleteAction = null;
                }
                _fadeInLtDescr = null;
                // The fade-out only starts from the fade-in's completion, so the mid callback
                // always runs while the screen is fully covered.
                _fadeOutLtDescr = Fadeout(fadeOutTime, null, () =>
                {
                    if (_fadeOutCompleteAction != null)
                    {
                        _fadeOutCompleteAction();
                        _fadeOutCompleteAction = null;
                    }
                    _fadeOutLtDescr = null;
                    // Only cleared here, at the end of the fade-out, so a call made any time
                    // before this point counts as a restart.
                    _fadeInOutStarted = false;
                });
            });
        }

        public LTDescr FadeIn(float fadeInTime = 0.5f, Action startAction = null, Action endAction = null)
        {
            return LeanTween.alpha(fadeInOutImage.rectTransform, 1f, fadeInTime).setEase(LeanTweenType.easeInQuad).setOnStart(() =>
            {
                // The image is activated when the tween starts, because Fadeout deactivates it
                // when it finishes.
                fadeInOutImage.gameObject.SetActive(true);
                if (startAction != null)
                {
                    startAction();
                    startAction = null;
                }
            }).setOnComplete(() =>
            {
                if (endAction != null)
                {
                    endAction();
                    endAction = null;
                }
                _fadeInLtDescr = null;
            });
        }

        public LTDescr Fadeout(float fadeOutTime = 0.5f, Action startAction = null, Action endAction = null)
        {
            return LeanTween.alpha(fadeInOutImage.rectTransform, 0f, fadeOutTime).setEase(LeanTweenType.easeInQuad).setOnStart(() =>
            {
                if (startAction != null)
                {
                    startAction();
                    startAction = null;
                }
            }).setOnComplete(() =>
            {
                if (endAction != null)
                {
                    endAction();
                    endAction = null;
                }
                // Deactivates the image after the end callback, so it no longer covers the UI.
                fadeInOutImage.gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// Sets the alpha directly with no tween and does not change whether the image is active.
        /// </summary>
        void FadeOutQuickly()
        {
            Color color = fadeInOutImage.color;
            color.a = 0f;
            fadeInOutImage.color = color;
        }

        void FadeInQuickly()
        {
            Color color = fadeInOutImage.color;
            color.a = 1f;
            fadeInOutImage.color = color;
        }

        void Awake()
        {
            // A later instance leaves the existing Instance in place.
            if (Instance == null)
                Instance = this;
        }
    }
}
