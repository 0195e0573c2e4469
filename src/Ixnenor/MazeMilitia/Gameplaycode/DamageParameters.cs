using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// The payload of a hit, handed to PlayerManager.Damage or sent as the "Damage" message.
    /// </summary>
    public struct DamageParameters
    {
        public enum DamageType
        {
            bullet,
            particle,
            melee,
            projectile,
            explosion
        }

        public float damage;
        public int detectedAccessoryNo;
        /// <summary>
        /// Weapon id of the weapon that caused the damage.
        /// </summary>
        public byte sourceId;
        /// <summary>
        /// The attacker.
        /// </summary>
        public Transform originalSource;
        public DamageType damageType;
    }
}
