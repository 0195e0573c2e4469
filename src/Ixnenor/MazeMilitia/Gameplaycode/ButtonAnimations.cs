/*
 * Three IButtonAnimation strategies that scale a button with LeanTween. ButtonDownAnimation only
 * enlarges to 1.2 on ScaleUp, ButtonUpAnimation only returns to 1 on ScaleDown, and
 * ButtonUpDownAnimation does both, growing to 1.1 and back.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class ButtonDownAnimation : IButtonAnimation
    {
        public void ScaleDown(UnityEngine.GameObject gameObject, LeanTweenType tweenType = LeanTweenType.easeInSine, float time = 0.1f)
        {
        }

        public void ScaleUp(UnityEngine.GameObject gameObject, LeanTweenType tweenType = LeanTweenType.easeOutSine, float time = 0.1f)
        {
            // tweenType is not applied here, so this uses LeanTween's default easing.
            LeanTween.scale(gameObject, UnityEngine.Vector3.one * 1.2f, time);
        }
    }

    public class ButtonUpAnimation : IButtonAnimation
    {
        public void ScaleDown(UnityEngine.GameObject gameObject, LeanTweenType tweenType = LeanTweenType.easeInSine, float time = 0.1f)
        {
            LeanTween.scale(gameObject, UnityEngine.Vector3.one, time);
        }

        public void ScaleUp(UnityEngine.GameObject gameObject, LeanTweenType tweenType = LeanTweenType.easeOutSine, float time = 0.1f)
        {
        }
    }

    public class ButtonUpDownAnimation : IButtonAnimation
    {
        public void ScaleDown(UnityEngine.GameObject gameObject, LeanTweenType tweenType = LeanTweenType.easeInSine, float time = 0.1f)
        {
            // Only this class passes tweenType to setEase, so the caller's easing choice takes
            // effect here alone.
            LeanTween.scale(gameObject, UnityEngine.Vector3.one, time).setEase(tweenType);
        }

        public void ScaleUp(UnityEngine.GameObject gameObject, LeanTweenType tweenType = LeanTweenType.easeOutSine, float time = 0.1f)
        {
            LeanTween.scale(gameObject, UnityEngine.Vector3.one * 1.1f, time).setEase(tweenType);
        }
    }
}
