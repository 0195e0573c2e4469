/*
 * GunData holds a gun's component references and can clone one entry as a left-hand copy kept at
 * the end of the list. MuzzleControl hides a muzzle flash a fixed time after it is shown.
 */
using System.Collections.Generic;
using UnityToolbag;
using UnityEngine;
using MovementEffects;
using Ixnenor.MazeMilitia.Gameplaycode;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class GunData : MonoBehaviour
    {
        CoroutineHandle _destroyCoroutine = new CoroutineHandle();

        [Reorderable]
        public List<Component> gunReferences = new List<Component>();

        [HideInInspector]
        public bool createLeftHandElement = false;

        [HideInInspector]
        public bool destroyLeftHandElementAfterCloning = false;

        public int leftHandElementIndex = 1;

        void OnEnable()
        {
            GunPrefabManager.Instance.StopDestroyCoroutine(_destroyCoroutine);
        }

        void OnDisable()
        {
            if (GunPrefabManager.Instance != null)
            {
            }
        }


        /// <summary>
        /// Instantiate clones the entry's whole object and appends it. Example: [A, B, C] with
        /// index 1 becomes [A, B, C, B'], then [A, C, B'] if the original is destroyed.
        /// </summary>
        public void CreateLeftHandClip()
        {
            gunReferences.Add(Instantiate(gunReferences[leftHandElementIndex]));
            if (destroyLeftHandElementAfterCloning)
            {
                GameObject o = gunReferences[leftHandElementIndex].gameObject;
                gunReferences.RemoveAt(leftHandElementIndex);
                Destroy(o);
            }
        }

        void OnDestroy()
        {
            if (createLeftHandElement && gunReferences != null && gunReferences.Count > 0)
            {
                // Expects the last entry to be the clone appended by CreateLeftHandClip.
                Destroy(gunReferences[gunReferences.Count - 1].gameObject);
            }
        }
    }
}

public class MuzzleControl : MonoBehaviour
{
    float t;

    public float timeToDisable = 0.05f;

    void OnEnable()
    {
        // Resetting on enable restarts the timer each time a pooled flash is shown; 0.05 s is
        // about three frames at 60 fps.
        t = 0.0f;
    }


    void Update()
    {
        t += Time.deltaTime;
        if (t >= timeToDisable)
            gameObject.SetActive(false);
    }
}
