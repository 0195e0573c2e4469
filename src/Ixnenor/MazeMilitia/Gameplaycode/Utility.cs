/*
 * Collects static helpers shared by gameplay and UI code: vector and angle math for aiming and
 * bone look-at, visibility and line-of-sight tests, debug primitives, layer-mask bit edits, enum
 * parsing, scene loading, singleton setup, and UI fades, scale tweens and timer text. The
 * coroutine helpers return IEnumerator<float> for the Timing scheduler and do nothing until passed
 * to Timing.RunCoroutine; FadeUiGroup and the string overload of ChangeAnimationClip start them
 * themselves. The only shared state is the static StringBuilder that SetTimeInText clears and
 * reuses on every call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MovementEffects;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    #region Utility
    /// <summary>
    /// Utility class
    /// </summary>
    public static class Utility
    {
        #region Methods

        /// <summary>
        /// Drops the vertical component and leaves the length unnormalized, so (3, 5, 4) becomes
        /// (3, 0, 4) with magnitude 5.
        /// </summary>
        public static Vector3 HorizontalVector(Vector3 value)
        {
            value.y = 0f;
            return value;
        }

        /// <summary>
        /// Takes the forward axis of a random rotation and flattens it. If that axis points
        /// straight up or down, the flattened vector is zero and normalized stays zero.
        /// </summary>
        public static Vector3 RandomHorizontalDirection()
        {
            return HorizontalVector(UnityEngine.Random.rotation * Vector3.forward).normalized;
        }
        #region Renderer
        /// <summary>
        /// Check if a world position is visible through the camera
        /// </summary>
        /// <param name="camera">Camera to test</param>
        /// <param name="renderer">Renderer to test for</param>
        /// <param name="worldPosition">World position to test</param>
        /// <param name="screenPosition">Screen position of the world position</param>
        /// <returns>Is the world position visible</returns>
        public static bool OnScreen(Camera camera, Renderer renderer, Vector3 worldPosition, out Vector3 screenPosition)
        {
            // Callers get a zero screen position on the early-out paths, but the projected point
            // when the test fails because the point is behind the camera.
            screenPosition = Vector2.zero;

            // renderer.isVisible is true if any camera renders the object, so it is only a coarse
            // first filter before the projection test.
            if (camera == null || renderer == null || !renderer.isVisible)
            {
                return false;
            }

            screenPosition = camera.WorldToScreenPoint(worldPosition);
            // A negative depth means the point lies behind the camera. Points off the sides of the
            // screen still pass this test.
            if (screenPosition.z < 0f)
            {
                return false;
            }

            return true;
        }
        #endregion
        #region Line Of Sight
        /// <summary>
        /// Casts a line from the source to the target's position plus offset. It counts as in sight
        /// when nothing blocks the line, or when the first collider hit belongs to the target's
        /// hierarchy.
        /// </summary>
        public static bool InLineOfSight(Vector3 from, Transform target, Vector3 targetOffset, int layerMask)
        {
            RaycastHit hit;
            Physics.Linecast(from, target.position + targetOffset, out hit, layerMask);
            // The root comparison only matches when target is itself a root transform. A hit on a
            // child of a nested target counts as blocked.
            if (hit.collider == null || hit.collider.transform.root == target)
            {
                return true;
            }

            return false;
        }
        #endregion
        #region Distance
        /// <summary>
        /// Check if a target position is within a certain distance from a source position
        /// </summary>
        /// <param name="from">From world position</param>
        /// <param name="to">To world position</param>
        /// <param name="range">Range</param>
        /// <param name="distance">Distance between the positions</param>
        /// <returns>Is the target position within range of the source position</returns>
        public static bool WithinRange(Vector3 from, Vector3 to, float range, out float distance)
        {
            distance = Vector3.Distance(from, to);
            // A distance exactly equal to range counts as within range. The distance is returned
            // through the out parameter either way.
            if (distance > range)
            {
                return false;
            }

            return true;
        }
        #endregion Distance

        /// <summary>
        /// Unity keeps Ray.direction normalized, so the magnitude of the cross product is the
        /// perpendicular distance from point to the infinite line through the origin. Points behind
        /// the origin are measured too.
        /// </summary>
        public static float DistanceToRay(Ray ray, Vector3 point)
        {
            return Vector3.Cross(ray.direction, point - ray.origin).magnitude;
        }

        /// <summary>
        /// Returns a signed angle in degrees, with the sign taken from the y component of the cross
        /// product. With forward (0,0,1), a target at (1,0,0) gives +90 and a target at (-1,0,0)
        /// gives -90.
        /// </summary>
        public static float LookAtAngle(Vector3 fromPosition, Vector3 fromForward, Vector3 toPosition)
        {
            return Vector3.Cross(fromForward, (toPosition - fromPosition).normalized).y < 0f
                ? -Vector3.Angle(fromForward, (toPosition - fromPosition).normalized)
                : Vector3.Angle(fromForward, (toPosition - fromPosition).normalized);
        }

        /// <summary>
        /// Flattens all three inputs first, so height differences do not affect the result and only
        /// yaw is measured.
        /// </summary>
        public static float LookAtAngleHorizontal(Vector3 fromPosition, Vector3 fromForward, Vector3 toPosition)
        {
            return LookAtAngle(HorizontalVector(fromPosition), HorizontalVector(fromForward), HorizontalVector(toPosition));
        }

        /// <summary>
        /// Signed angle from dirA to dirB as seen around axis. The result is positive when cross(A,
        /// B) points the same way as axis.
        /// </summary>
        public static float AngleAroundAxis(Vector3 dirA, Vector3 dirB, Vector3 axis)
        {
            // Project A and B onto the plane orthogonal target axis
            dirA = dirA - Vector3.Project(dirA, axis);
            dirB = dirB - Vector3.Project(dirB, axis);

            // Find (positive) angle between A and B
            var angle = Vector3.Angle(dirA, dirB);

            // Return angle multiplied with 1 or -1
            return angle * (Vector3.Dot(axis, Vector3.Cross(dirA, dirB)) < 0 ? -1 : 1);
        }

        /// <summary>
        /// Turns a world-space look direction into a bone rotation. It moves the direction into
        /// parent space, rebuilds it from the reference look direction as a turn around
        /// referenceUpDir followed by a tilt, and builds an up vector orthogonal to it. It then
        /// takes the world rotation difference between that look frame and the reference frame,
        /// blends it from identity by amount, and applies it to originalRotation.
        /// </summary>
        public static Quaternion GetBoneLookRotationInWorldSpace(Quaternion originalRotation, Quaternion parentRotation, Vector3 worldLookDir, float amount,
            Vector3 referenceLookDir, Vector3 referenceUpDir, Quaternion relativeWorldSpaceDifference)
        {
            // The direction is normalized before the inverse parent rotation brings it into the
            // parent's local space, which is where the reference directions live.
            var localLookDir = Quaternion.Inverse(parentRotation) * worldLookDir.normalized;
            // The right-most rotation tilts referenceLookDir out of the horizontal plane by the
            // look direction's elevation. The left rotation then turns it around referenceUpDir by
            // the horizontal angle, so the result matches localLookDir in a frame built from the
            // references.
            localLookDir = Quaternion.AngleAxis(AngleAroundAxis(referenceLookDir, localLookDir, referenceUpDir), referenceUpDir) *
                           Quaternion.AngleAxis(AngleAroundAxis(localLookDir - Vector3.Project(localLookDir, referenceUpDir), localLookDir, Vector3.Cross(referenceUpDir, localLookDir)),
                           Vector3.Cross(referenceUpDir, referenceLookDir)) *
                           referenceLookDir;

            var newUp = referenceUpDir;
            // OrthoNormalize normalizes the look direction and bends the up vector to be
            // perpendicular to it, as LookRotation needs.
            Vector3.OrthoNormalize(ref localLookDir, ref newUp);

            var normalizedLocalLookDir = localLookDir;
            var normalizedNewUp = newUp;
            Vector3.OrthoNormalize(ref normalizedLocalLookDir, ref normalizedNewUp);

            // Both LookRotation terms are taken into world space via parentRotation, so the
            // product is the world rotation that carries the reference pose onto the new look
            // pose. With amount 0 it stays identity, and with amount 1 it is the full turn.
            var newRotationDifference = Quaternion.Lerp(Quaternion.identity, parentRotation * Quaternion.LookRotation(normalizedLocalLookDir, normalizedNewUp) * Quaternion.Inverse(parentRotation * Quaternion.LookRotation(referenceLookDir, referenceUpDir)), amount);
            // The difference is applied on the left, in world space, and
            // relativeWorldSpaceDifference on the right, after originalRotation.
            return (newRotationDifference * originalRotation * relativeWorldSpaceDifference);
        }

        /// <summary>
        /// Builds a tinted, semi-transparent primitive for visual debugging. Its collider is
        /// disabled so it does not affect physics or raycasts. With a non-zero pivotOffset it is
        /// wrapped in an empty parent so that it rotates around that parent.
        /// </summary>
        public static GameObject DebugPrimitive(PrimitiveType primitiveType, Vector3 scale, Color color, Vector3 pivotOffset, Transform parent = null)
        {
            GameObject pivotObject = null;
            Material material = new Material(Shader.Find("Standard"));

            MakeMaterialTransparent(material);
            material.color = color;
            GameObject primitive = GameObject.CreatePrimitive(primitiveType);
            primitive.GetComponent<Collider>().enabled = false;
            primitive.GetComponent<Renderer>().material = material;
            primitive.transform.localScale = scale;
            primitive.name = "Debug" + primitive.name;

            // When a pivot is made, the "Debug" prefix moves to the pivot's name and the primitive
            // gets back its plain name.
            if (pivotOffset != Vector3.zero)
            {
                pivotObject = new GameObject(primitive.name);
                primitive.name = primitive.name.Replace("Debug", String.Empty);
                primitive.transform.parent = pivotObject.transform;
                primitive.transform.localPosition = pivotOffset;
            }

            // Only the outermost object is parented and zeroed, so any pivot offset stays relative
            // to the new parent.
            if (parent != null)
            {
                if (pivotObject == null)
                {
                    primitive.transform.parent = parent;
                    primitive.transform.localPosition = Vector3.zero;
                }
                else
                {
                    pivotObject.transform.parent = parent;
                    pivotObject.transform.localPosition = Vector3.zero;
                }
            }

            // Callers get the outermost object, so moving or destroying the result affects the
            // whole debug object.
            return pivotObject != null ? pivotObject : primitive;
        }

        public static GameObject DebugPointer(Transform parent = null)
        {
            // A unit sphere scaled to 3 on z and shifted one unit forward spans z from -0.5 to 2.5
            // around the pivot. It reads as a thin yellow line along the parent's forward.
            return DebugPrimitive(PrimitiveType.Sphere, new Vector3(0.01f, 0.01f, 3.0f), new Color(1.0f, 1.0f, 0.0f, 0.75f), Vector3.forward, parent);
        }
        public static GameObject DebugBall(Transform parent = null)
        {
            return DebugPrimitive(PrimitiveType.Sphere, Vector3.one * 0.25f, new Color(1.0f, 0.0f, 0.0f, 0.5f), Vector3.zero, parent);
        }

        /// <summary>
        /// Switches a Standard-shader material to alpha blending with source alpha and one minus
        /// source alpha. It turns depth writes off and moves the material to the transparent render
        /// queue, so the colour's alpha controls opacity.
        /// </summary>
        public static void MakeMaterialTransparent(Material material)
        {
            material.SetFloat("_Mode", 2);
            material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
            material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
            material.SetInt("_ZWrite", 0);
            material.DisableKeyword("_ALPHATEST_ON");
            material.EnableKeyword("_ALPHABLEND_ON");
            material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
            material.renderQueue = (int)UnityEngine.Rendering.RenderQueue.Transparent;
        }

        /// <summary>
        /// Parsing ignores case, so "red" and "RED" both match a member named Red. A name with no
        /// matching member makes Enum.Parse throw.
        /// </summary>
        public static T ToEnum<T>(this string value)
        {
            return (T)System.Enum.Parse(typeof(T), value, true);
        }

        public static T ToEnum<T>(this int value)
        {
            // An int with no named member gives a null name, and the parse that follows then
            // throws.
            string name = System.Enum.GetName(typeof(T), value);
            return name.ToEnum<T>();
        }

        public static Vector3 GetRandomDirection()
        {
            return UnityEngine.Random.onUnitSphere;
        }

        /// <summary>
        /// Rounds halves away from zero: 2.5 gives 3, -2.5 gives -3, 2.4 gives 2.
        /// </summary>
        public static int RoundToNearestInt(float value)
        {
            if (value < 0.0f) return (int)(value - 0.5);
            else return (int)(value + 0.5);
        }

        public static int AddLayerToMask(int mask, string layerName)
        {
            // Sets the bit at the named layer's index; for example layer 8 sets bit value 256.
            // Adding a layer that is already set leaves the mask unchanged.
            return mask | (1 << LayerMask.NameToLayer(layerName));
        }

        public static int RemoveLayerFromMask(int mask, string layerName)
        {
            return mask & ~(1 << LayerMask.NameToLayer(layerName));
        }

        public static int ToggleLayerFromMask(int mask, string layerName)
        {
            // XOR flips the layer's bit, so calling this twice with the same name restores the
            // original mask.
            return mask ^ (1 << LayerMask.NameToLayer(layerName));
        }

        public static void LoadScene(string sceneName, bool asyncLoad = false)
        {
            if (asyncLoad)
                SceneManager.LoadSceneAsync(sceneName);
            else
                SceneManager.LoadScene(sceneName);
        }

        public static void LoadScene(int sceneIndex, bool asyncLoad = false)
        {
            if (asyncLoad)
                SceneManager.LoadSceneAsync(sceneIndex);
            else
                SceneManager.LoadScene(sceneIndex);
        }

        public static Rect RectTransformToScreenSpace(RectTransform transform)
        {
            // The size comes from the rect scaled by the lossy scale, and the rect is placed
            // centred on the transform's world position. The result matches the on-screen area
            // only for a centred pivot.
            Vector2 size = transform.rect.size.V2Scale(transform.lossyScale);
            return new Rect((Vector2)transform.position - (size * 0.5f), size);
        }

        public static Vector2 WorldToCanvasPosition(RectTransform canvas, Camera camera, Vector3 position)
        {
            //Vector position (percentage from 0 to 1) considering camera size.
            //For example (0,0) is lower left, middle is (0.5,0.5)
            Vector2 temp = camera.WorldToViewportPoint(position);

            //Calculate position considering our percentage, using our canvas size
            //So if canvas size is (1100,500), and percentage is (0.5,0.5), current value will be (550,250)
            temp.x *= canvas.sizeDelta.x;
            temp.y *= canvas.sizeDelta.y;

            //The result is ready, but, this result is correct if canvas recttransform pivot is 0,0 - left lower corner.
            //But in reality its middle (0.5,0.5) by default, so remove the amount considering cavnas rectransform pivot.
            //We could multiply with constant 0.5, but we will actually read the value, so if custom rect transform is passed(with custom pivot) , 
            //returned value will still be correct.

            temp.x -= canvas.sizeDelta.x * canvas.pivot.x;
            temp.y -= canvas.sizeDelta.y * canvas.pivot.y;

            return temp;
        }

        /// <summary>
        /// The first instance to call this becomes the singleton and, if asked, survives scene
        /// loads. Later callers have their whole GameObject destroyed.
        /// </summary>
        public static void InitializeSingleton<T>(ref T singletonInstance, T scriptInstance, bool dontDestroyOnLoad = false) where T : MonoBehaviour
        {
            // Unity's bool conversion treats a destroyed object as false, so a destroyed singleton
            // is replaced rather than kept.
            if (!singletonInstance)
            {
                singletonInstance = scriptInstance;
                if (dontDestroyOnLoad)
                    UnityEngine.Object.DontDestroyOnLoad(scriptInstance.gameObject);
            }
            else
            {
                UnityEngine.Object.Destroy(scriptInstance.gameObject);
            }
        }
        #endregion

        /// <summary>
        /// Searches only direct children. If several share the name, the last one wins because the
        /// loop does not stop at the first match. A null parent gives null.
        /// </summary>
        public static GameObject GetChildOfName(Transform parentTransform, string childName)
        {
            if (parentTransform == null) return null;
            GameObject returnObject = null;
            for (int i = 0; i < parentTransform.childCount; i++)
            {
                if (parentTransform.GetChild(i).name == childName)
                {
                    returnObject = parentTransform.GetChild(i).gameObject;
                }
            }
            return returnObject;
        }

        public static void AppendSiblingIndexToName(Transform parentTransform)
        {
            for (int i = 0; i < parentTransform.childCount; i++)
            {
                var child = parentTransform.GetChild(i);
                // Each call appends again, so a child "Slot" at index 2 becomes "Slot2" and then
                // "Slot22" on a second call.
                child.name += (child.GetSiblingIndex());
            }
        }
        
        /// <summary>
        /// Swaps the clip stored under currentClipName only when the animator has an override
        /// controller.
        /// </summary>
        public static void ChangeAnimationClip(AnimationClip animClip, Animator animator, string currentClipName)
        {
            AnimatorOverrideController overrideController = animator.GetAnimatorOverrideController();
            AnimatorStateInfo[] layerInfo = new AnimatorStateInfo[animator.layerCount];
            if (overrideController != null)
            {
                overrideController[currentClipName] = animClip;
            }
            // Rebind resets the animator's bindings and state, so playback restarts even if
            // nothing was overridden.
            animator.Rebind();
        }

        /// <summary>
        /// Copies the elements one by one into a new list, so later changes to the list do not
        /// touch the array.
        /// </summary>
        public static List<T> GetListOfArray<T>(T[] array)
        {

            List<T> _returnList = new List<T>();
            for (int i = 0; i < array.Length; i++)
            {
                _returnList.Add(array[i]);
            }
            return _returnList;
        }

        public static void ChangeAnimationClip(string nextAnimationClipName, string folderName, Animator animator, string currentClipName)
        {
            // When no Timing instance exists, the request is silently dropped and no clip is
            // loaded.
            if (Timing.Instance != null)
                Timing.RunCoroutine(LoadAnimClip(currentClipName, nextAnimationClipName, folderName, animator));
        }

        #region UI
        public static void FadeUiGroup(CanvasGroup canvasGroup, float targetAlpha, float time = 0.5f, Action startAction = null, Action endAction = null)
        {
            Timing.RunCoroutine(FadeCanvasGroup(canvasGroup, targetAlpha, time, startAction, endAction));
        }

        public static void FadeInUiGroup(CanvasGroup canvasGroup, float time = 0.5f, Action startAction = null, Action endAction = null)
        {
            // The group is activated in the start action, before the first alpha step, so the
            // fade-in is visible.
            FadeUiGroup(canvasGroup, 1.0f, time, () =>
            {
                canvasGroup.gameObject.SetActive(true);
                if (startAction != null)
                    startAction();
            }, endAction);
        }

        public static void FadeOutUiGroup(CanvasGroup canvasGroup, float time = 0.5f, Action startAction = null, Action endAction = null)
        {
            // The group is deactivated only in the end action, after the alpha reaches zero.
            FadeUiGroup(canvasGroup, 0.0f, time, startAction, () =>
            {
                canvasGroup.gameObject.SetActive(false);
                if (endAction != null)
                    endAction();
            });
        }

        public static void EnablePanelInUiByScale(GameObject gameObject, Action onStartAction = null, Action onCompleteAction = null, float time = 0.5f, LeanTweenType easeType = LeanTweenType.easeOutBack)
        {
            // The panel is shrunk to Constants.vector3Zero before it is activated, so it never
            // shows a frame at full size before the tween.
            gameObject.transform.localScale = Constants.vector3Zero;
            gameObject.SetActive(true);
            if (onStartAction != null)
                onStartAction();
            LeanTween.scale(gameObject, Constants.vector3One, time).setEase(easeType).setOnComplete(() =>
            {
                if (onCompleteAction != null)
                    onCompleteAction();
            });
        }

        public static void DisablePanelFromUIByScale(GameObject gameObject, Action onStartAction = null, Action onCompleteAction = null, float time = 0.5f, LeanTweenType easeType = LeanTweenType.easeOutBack)
        {
            if (onStartAction != null)
                onStartAction();
            // The panel stays active while it scales down and is deactivated only when the tween
            // completes.
            LeanTween.scale(gameObject, Constants.vector3Zero, time).setEase(easeType).setOnComplete(() =>
            {
                gameObject.SetActive(false);
                if (onCompleteAction != null)
                    onCompleteAction();
            });
        }

        /// <summary>
        /// Moves a highlighted selection to nextSelection. A null nextSelection does nothing. The
        /// old selection is scaled down only if it differs, and reselecting the current item just
        /// scales it up again.
        /// </summary>
        public static void ToggleSliderSelection(GameObject nextSelection, ref GameObject currentSelection, IButtonAnimation buttonAnimation, Action beforeToggleAction = null, Action afterToggleAction = null)
        {
            if (nextSelection == null)
            {
                return;
            }

            if (currentSelection != null)
            {
                if (currentSelection != nextSelection)
                {
                    buttonAnimation.ScaleDown(currentSelection);
                }
            }
            // beforeToggleAction runs while currentSelection still refers to the old item, and
            // afterToggleAction runs once it holds the new one.
            if (beforeToggleAction != null)
            {
                beforeToggleAction();
            }
            currentSelection = nextSelection;
            if (afterToggleAction != null)
            {
                afterToggleAction();
            }
            buttonAnimation.ScaleUp(nextSelection);
        }

        public static void GetItemInMaskAreaInScrollRect(RectTransform targetItem, ScrollRect scrollRect)
        {
            // The ratio is the item's position among the content's children; for example index 3
            // of 10 gives 0.3, and the scroll is set to 0.5.
            float _ratioWrtContent = ((float)targetItem.transform.GetSiblingIndex() / (float)scrollRect.content.transform.childCount);

            scrollRect.horizontalNormalizedPosition = _ratioWrtContent + 0.2f;
        }

        #endregion

        #region Text
        /// <summary>
        /// A single buffer shared by every SetTimeInText call, and cleared at the start of each
        /// one.
        /// </summary>
        private static StringBuilder text = new StringBuilder();
        public static void SetTimeInText(int value, Text textView, Action<int, int> extraAction = null, string preText = null, string postText = null)
        {
            if (text.Length > 0) text.Remove(0, text.Length);
            // Splits whole seconds into mm:ss; for example 125 gives 2 minutes and 5 seconds and
            // shows "02:05". Minutes are padded only below 10, so 6000 shows "100:00".
            int minutes = value / 60;
            int seconds = value % 60;

            if (!string.IsNullOrEmpty(preText))
            {
                text.Append(preText);
            }
            if (minutes < 10)
            {
                text.Append("0");
            }
            text.Append(minutes);
            text.Append(":");

            if (seconds < 10)
            {
                text.Append("0");
            }
            text.Append(seconds);

            if (!string.IsNullOrEmpty(postText))
            {
                text.Append(postText);
            }
            textView.text = text.ToString();

            // The callback receives the same minute and second values that were written to the
            // text.
            if (extraAction != null)
            {
                extraAction(minutes, seconds);
            }
        }

        public static void SetTimeInText(float value, Text textView, Action<int, int> extraAction = null, string preText = null, string postText = null)
        {
            // The cast truncates toward zero, so 59.9 seconds shows as "00:59".
            SetTimeInText((int)value, textView, extraAction, preText, postText);
        }
        #endregion

        #region Animation
        /// <summary>
        /// Loops forever, so the caller has to kill the coroutine to stop it. Each half-cycle waits
        /// 0.1 s longer than its tween so the next tween starts only after the previous one has
        /// finished.
        /// </summary>
        public static IEnumerator<float> BlinkColorOfText(Text textView, Color fromColor, Color toColor, float cycleTime)
        {
            while (true)
            {
                LeanTween.textColor(textView.rectTransform, toColor, cycleTime / 2.0f);
                yield return Timing.WaitForSeconds((cycleTime / 2.0f) + 0.1f);
                LeanTween.textColor(textView.rectTransform, fromColor, cycleTime / 2.0f);
                yield return Timing.WaitForSeconds((cycleTime / 2.0f) + 0.1f);
            }
        }

        /// <summary>
        /// Makes the text invisible and then active before blinking. A blink is a fade up and a
        /// fade down, each taking half of singleBlinkTime. With noOfBlinks 0 it blinks until killed
        /// and is never deactivated.
        /// </summary>
        public static IEnumerator<float> BlinkText(Text text, float singleBlinkTime, int noOfBlinks = 0)
        {
            Color tempColor = text.color;
            tempColor.a = 0.0f;
            text.color = tempColor;
            text.gameObject.SetActive(true);
            if (noOfBlinks != 0)
            {
                int count = 0;
                while (count < noOfBlinks)
                {
                    // WaitUntilDone runs each fade to completion before the next one starts.
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(ChangeAlpha(text, 1.0f, (singleBlinkTime / 2.0f))));
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(ChangeAlpha(text, 0.0f, (singleBlinkTime / 2.0f))));
                    count++;
                }
            }
            else
            {
                while (true)
                {
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(ChangeAlpha(text, 1.0f, (singleBlinkTime / 2.0f))));
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(ChangeAlpha(text, 0.0f, (singleBlinkTime / 2.0f))));
                }
            }
            text.gameObject.SetActive(false);
        }

        public static IEnumerator<float> ChangeAlpha(Text text, float target, float time)
        {
            Color tempcolor = text.color;
            float currentAlpha = tempcolor.a;
            // t goes from 0 toward 1 by deltaTime/time each frame. With time 0 the step is
            // infinite, so the loop yields once and ends.
            for (float t = 0.0f; t < 1f; t += Time.deltaTime / time)
            {
                tempcolor.a = currentAlpha.Lerp(target, t);
                text.color = tempcolor;
                yield return 0f;
            }
            // The alpha is set exactly to target afterwards, because the loop stops before t
            // reaches 1.
            tempcolor.a = target;
            text.color = tempcolor;
        }

        /// <summary>
        /// Pulses a uniform scale between from and to until the coroutine is killed. Each
        /// half-cycle waits 0.1 s longer than its tween.
        /// </summary>
        public static IEnumerator<float> ScaleRectTransform(RectTransform rectTransform, float from = 1.0f, float to = 1.1f, float timeForOneCycle = 1.0f, LeanTweenType tweenType = LeanTweenType.easeOutQuad)
        {
            while (true)
            {
                LeanTween.scale(rectTransform, Vector2.one * to, timeForOneCycle / 2.0f).setEase(tweenType);
                yield return Timing.WaitForSeconds(timeForOneCycle / 2.0f + 0.1f);
                LeanTween.scale(rectTransform, Vector2.one * from, timeForOneCycle / 2.0f).setEase(tweenType);
                yield return Timing.WaitForSeconds(timeForOneCycle / 2.0f + 0.1f);
            }
        }

        public static IEnumerator<float> ScaleRectTransform(RectTransform rectTransform, Vector2 from, Vector2 to, float timeForOneCycle = 1.0f, LeanTweenType tweenType = LeanTweenType.easeOutQuad)
        {
            while (true)
            {
                LeanTween.scale(rectTransform, to, timeForOneCycle / 2.0f).setEase(tweenType);
                yield return Timing.WaitForSeconds(timeForOneCycle / 2.0f + 0.1f);
                LeanTween.scale(rectTransform, from, timeForOneCycle / 2.0f).setEase(tweenType);
                yield return Timing.WaitForSeconds(timeForOneCycle / 2.0f + 0.1f);
            }
        }

        /// <summary>
        /// The start action runs before the first frame of the fade and the end action after the
        /// alpha is snapped to targetAlpha. Fade-in and fade-out use these hooks to show and hide
        /// the group.
        /// </summary>
        public static IEnumerator<float> FadeCanvasGroup(CanvasGroup canvasGroup, float targetAlpha, float time = 0.5f, Action startAction = null, Action endAction = null)
        {
            float currentAlpha = canvasGroup.alpha;
            if (startAction != null)
                startAction();
            // Interpolation starts from the alpha at the moment the coroutine starts, so a fade
            // interrupted midway continues from where it was.
            for (float t = 0.0f; t < 1f; t += Time.deltaTime / time)
            {
                canvasGroup.alpha = currentAlpha.Lerp(targetAlpha, t);
                yield return 0f;
            }
            canvasGroup.alpha = targetAlpha;
            if (endAction != null)
                endAction();
        }

        /// <summary>
        /// Loads the clip asynchronously from the Resources folder path folder/clip, then applies
        /// it through the override controller overload.
        /// </summary>
        private static IEnumerator<float> LoadAnimClip(string currentClipName, string nextClipName, string folderName, Animator animator)
        {
            ResourceRequest request = Resources.LoadAsync(folderName + "/" + nextClipName);
            // The load is polled every second frame while it is still in progress.
            while (!request.isDone)
            {
                yield return 0f;
                yield return 0f;
            }
            // The "as" cast gives null if the loaded asset is missing or is not an AnimationClip.
            AnimationClip animClip = request.asset as AnimationClip;
            ChangeAnimationClip(animClip, animator, currentClipName);
        }

        #endregion
        /// <summary>
        /// Joins the elements' ToString values with commas and no spaces; for example [1, 2, 3]
        /// becomes "1,2,3". A null or empty list gives an empty string.
        /// </summary>
        public static string ToCommaSeparateList<T>(this List<T> list)
        {
            if (list == null)
            {
                return String.Empty;
            }

            var result = new StringBuilder();
            var separator = ",";
            // The first element is written without a separator, so separators only ever go between
            // elements.
            if (list.Count > 0)
            {
                result.Append(list[0].ToString());
            }
            for (int i = 1; i < list.Count; i++)
            {
                result.Append(separator);
                result.Append(list[i].ToString());
            }
            return result.ToString();
        }
    }
    #endregion
}
