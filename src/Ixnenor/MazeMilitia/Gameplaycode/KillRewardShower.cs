/*
 * Plays a reward animation for each kill. The background fades in, the XP text grows past full
 * size and settles, then it fades out with the background and the object hides. Kills that arrive
 * during an animation are counted in _countRemaining and played one after another, with the
 * coroutine restarting itself.
 */
namespace Ixnenor.MazeMilitia.Gameplaycode
{
    using MovementEffects;
    using UnityEngine;
    using UnityEngine.UI;

    public class KillRewardShower : MonoBehaviour
    {
        public bool showKillReward = true;
        public float animationStartDelay = 0.1f;
        public RectTransform xpText;
        public float textStartScaleTime = 0.3f;
        public float textMidScaleTime = 0.3f;
        public float textFinalScaleTime = 0.3f;
        public float textMinScale;
        public float textMaxScale = 2f;
        public float textMidScale = 0.7f;
        public Image bg;
        public LeanTweenType tweenType1 = LeanTweenType.easeOutQuad;
        public LeanTweenType tweenType2 = LeanTweenType.easeOutQuad;
        public LeanTweenType tweenType3 = LeanTweenType.easeOutBack;
        public float bgFadeTime = 0.3f;
        public float bgMinAlpha;
        public float bgMaxAlpha = 1f;

        private bool _isRunning;
        private Color _tempColor;
        private int _countRemaining;

        public void ShowKillReward()
        {
            if (showKillReward)
            {
                // Only the first pending kill starts the coroutine; later ones just raise the
                // count, so three quick kills play the animation three times in a row.
                if (_countRemaining > 0)
                {
                    _countRemaining++;
                }
                else
                {
                    _countRemaining++;
                    Timing.RunCoroutine(RewardAnimator());
                }
            }
        }

        private System.Collections.Generic.IEnumerator<float> RewardAnimator()
        {
            yield return Timing.WaitForSeconds(animationStartDelay);
            gameObject.SetActive(true);
            _tempColor = bg.color;
            _tempColor.a = bgMinAlpha;
            bg.color = _tempColor;
            xpText.transform.localScale = Constants.vector3One * textMinScale;
            LeanTween.alpha(bg.rectTransform, 1f, bgFadeTime);
            // The text starts growing a quarter of the way into the background fade: 0.075 s with
            // the default 0.3 s fade.
            yield return Timing.WaitForSeconds(bgFadeTime * 0.25f);
            LeanTween.scale(xpText.gameObject, Constants.vector3One * textMaxScale, textStartScaleTime).setEase(tweenType1).setOnComplete(delegate
            {
                LeanTween.scale(xpText.gameObject, Constants.vector3One * textMidScale, textMidScaleTime).setEase(tweenType2).setOnComplete(delegate
                {
                    LeanTween.alpha(bg.rectTransform, 0f, textFinalScaleTime);
                    LeanTween.scale(xpText.gameObject, Constants.vector3One, textFinalScaleTime).setEase(tweenType3);
                });
            });

            // Waits for the combined length of the three chained scale steps (0.9 s with the
            // defaults) before resetting the text to zero scale.
            yield return Timing.WaitForSeconds(textFinalScaleTime + textMidScaleTime + textStartScaleTime);
            yield return Timing.WaitForSeconds(0.2f);
            xpText.transform.localScale = Constants.vector3Zero;
            _tempColor.a = 1f;
            bg.color = _tempColor;
            yield return Timing.WaitForSeconds(0.05f);
            LeanTween.alpha(bg.rectTransform, 0f, 0.05f);
            // Each finished run removes one pending kill and starts the next run if any remain;
            // the object is hidden only when the count reaches zero.
            if (--_countRemaining > 0) Timing.RunCoroutine(RewardAnimator());
            else this.gameObject.SetActive(false);
               
        }
    }
}
