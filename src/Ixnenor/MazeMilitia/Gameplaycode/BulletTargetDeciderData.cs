/*
 * Plain data holder for a laser's position and forward direction, both starting at zero.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class BulletTargetDeciderData
    {
        public BulletTargetDeciderData ()
        {
        }
        public Vector3 laserPosition = Vector3.zero;
        public Vector3 laserForward = Vector3.zero;
    }
}
