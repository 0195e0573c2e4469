/*
 * Extension methods of the game's behaviours: delayed calls run by MEC (InvokeAction, and
 * InvokeActionCancelEnabled, which is dropped once the behaviour is destroyed or disabled before the
 * delay ends), layer setting of a whole object, and the small Unity helpers Utility calls.
 */
using System;
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public static class MonoBehaviourExtension
    {
        /// <summary>
        /// The delay keeps running even if the behaviour is disabled or destroyed; keep the
        /// returned handle to stop it through CancelInvokeAction.
        /// </summary>
        public static CoroutineHandle InvokeAction(this MonoBehaviour behaviour, Action action, float delay)
        {
            return Timing.RunCoroutine(DelayedAction(action, delay));
        }

        /// <summary>
        /// Adds Time.deltaTime frame by frame instead of waiting once, so the behaviour can be
        /// checked every frame; a destroyed or inactive behaviour ends the wait without calling
        /// action.
        /// </summary>
        public static CoroutineHandle InvokeActionCancelEnabled(this MonoBehaviour behaviour, Action action, float delay)
        {
            return Timing.RunCoroutine(DelayedActionWhileEnabled(behaviour, action, delay));
        }

        public static void CancelInvokeAction(this MonoBehaviour behaviour, CoroutineHandle handle)
        {
            Timing.KillCoroutines(handle);
        }

        /// <summary>
        /// Children get the layer only when recursive is set, and then every descendant does,
        /// because each child recurses with true.
        /// </summary>
        public static void SetLayer(this GameObject gameObject, int layer, bool recursive = false)
        {
            gameObject.layer = layer;
            if (recursive)
            {
                Transform parent = gameObject.transform;
                for (int i = 0; i < parent.childCount; i++)
                {
                    parent.GetChild(i).gameObject.SetLayer(layer, true);
                }
            }
        }

        /// <summary>
        /// Multiplies component by component, e.g. (2, 3) scaled by (4, 0.5) gives (8, 1.5).
        /// </summary>
        public static Vector2 V2Scale(this Vector2 a, Vector2 b)
        {
            return new Vector2(a.x * b.x, a.y * b.y);
        }

        /// <summary>
        /// Null when the animator's controller is not an AnimatorOverrideController.
        /// </summary>
        public static AnimatorOverrideController GetAnimatorOverrideController(this Animator animator)
        {
            return animator.runtimeAnimatorController as AnimatorOverrideController;
        }

        private static IEnumerator<float> DelayedAction(Action action, float delay)
        {
            yield return Timing.WaitForSeconds(delay);
            if (action != null)
            {
                action();
            }
        }

        private static IEnumerator<float> DelayedActionWhileEnabled(MonoBehaviour behaviour, Action action, float delay)
        {
            float elapsed = 0f;
            // With a delay of 0.5 and 0.02 s frames, elapsed reaches the delay after about 25
            // frames; a zero or negative delay skips the loop, so no frame is waited.
            while (elapsed < delay)
            {
                yield return 0f;
                if (behaviour == null || !behaviour.isActiveAndEnabled)
                {
                    yield break;
                }
                elapsed += Time.deltaTime;
            }
            // Checked here as well because a skipped loop never ran the per-frame check.
            if (behaviour != null && behaviour.isActiveAndEnabled && action != null)
            {
                action();
            }
        }
    }
}
