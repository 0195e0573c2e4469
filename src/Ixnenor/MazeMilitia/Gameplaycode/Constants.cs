/*
 * Cached values shared by the gameplay scripts, so that hot paths don't rebuild vectors, quaternions
 * or Animator parameter hashes every frame.
 */
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public static class Constants
    {
        public static readonly Vector2 vector2Zero = new Vector2(0f, 0f);
        public static readonly Vector3 vector3Zero = new Vector3(0f, 0f, 0f);
        public static readonly Vector3 vector3One = new Vector3(1f, 1f, 1f);
        public static readonly Vector3 vector3Up = new Vector3(0f, 1f, 0f);
        public static readonly Vector3 vector3Down = new Vector3(0f, -1f, 0f);
        public static readonly Vector3 vector3Forward = new Vector3(0f, 0f, 1f);
        public static readonly Quaternion quaternionIdentity = new Quaternion(0f, 0f, 0f, 1f);

        /// <summary>
        /// Scales the touch-pad axes (CnHorizontal1 and the navigation axes) to degrees and units.
        /// </summary>
        public static readonly float InputScaleFactor = 60f;

        // Animator float parameters of the third-person character.
        public static readonly int FireAnimationSpeedId = Animator.StringToHash("fireAnimationSpeed");
        public static readonly int ReloadAnimationSpeedId = Animator.StringToHash("reloadAnimationSpeed");
        public static readonly int XFloatId = Animator.StringToHash("X");
        public static readonly int YFloatId = Animator.StringToHash("Y");

        /// <summary>
        /// Index of each component in the gun prefab's reference list (GunData.gunReferences) handed
        /// to IWeaponFunctions.SetReferences.
        /// </summary>
        public enum ReferencesUsed
        {
            Animation = 0,
            ShellPosition = 1,
            MuzzlePosition = 2,
            ProjectilePosition = 3
        }
    }
}
