/*
 * Base of the game's behaviours: caches the object's Transform (and RectTransform for UI objects) on
 * first use, so subclasses may read myTransform from their own Awake without assigning it.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class MonobehaviorBase : MonoBehaviour
    {
        private Transform _myTransform;
        private RectTransform _myRectTransform;

        public Transform myTransform
        {
            get
            {
                if (_myTransform == null)
                {
                    _myTransform = transform;
                }
                return _myTransform;
            }
            set
            {
                _myTransform = value;
            }
        }

        public RectTransform myRectTransform
        {
            get
            {
                if (_myRectTransform == null)
                {
                    _myRectTransform = transform as RectTransform;
                }
                return _myRectTransform;
            }
        }
    }
}
