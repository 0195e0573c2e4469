/*
 * Keeps a single object alive across scene loads and moves it onto a target each frame; later
 * copies destroy themselves.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class AudioListenerInstance : MonoBehaviour
    {
        public static AudioListenerInstance Instance;

        public Transform target;
        private Transform _myTransform;

        void Awake()
        {
            if (Instance == null)
            {

                Instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            _myTransform = transform;
        }

        /// <summary>
        /// Runs after Update, so the target's movement this frame is included; the world position
        /// is written as local position.
        /// </summary>
        void LateUpdate()
        {
            if (target != null)
                _myTransform.localPosition = target.position;
        }
    }
}
