/*
 * After each frame's movement, turns this object toward target, but only while it sits at a lower
 * z than the target.
 */
using UnityEngine;


namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class Mapping : MonobehaviorBase
    {
        public Transform target;

        void Start()
        {

        }

        void LateUpdate()
        {
            if (myTransform.position.z < target.position.z)
            {
                // LookAt treats worldUp only as a direction, so scaling by a positive
                // fixedDeltaTime leaves the rotation unchanged.
                myTransform.LookAt(target, Constants.vector3Up * Time.fixedDeltaTime);
            }
        }
    }
}
