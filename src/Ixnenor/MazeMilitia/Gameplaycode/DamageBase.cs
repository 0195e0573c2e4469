/*
 * Damage carried by a projectile or weapon part. The launcher hands it the owner, the target and
 * ignore tags and adds its weapon damage on top. DoDamageCheck says whether an object's root may
 * be hit, and NormalDamage sends the "Damage" message with a DamageParameters payload to the hit
 * object's root, where PlayerManager takes it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class DamageBase : MonobehaviorBase
    {
        public GameObject Owner;
        public string[] TargetTag = new string[0];
        public List<string> IgnoreTag = new List<string>();
        public float damage = 20f;
        public float minDamage = 20f;
        public byte sourceWeaponId;
        public DamageParameters.DamageType damageType = DamageParameters.DamageType.bullet;
        public GameObject Effect;
        public GameObject bloodEffect;

        /// <summary>
        /// Whether collisions deal damage at all.
        /// </summary>
        public bool HitedActive = true;

        /// <summary>
        /// False for the owner, for roots whose tag is ignored and, when target tags are given, for
        /// roots that carry none of them.
        /// </summary>
        public bool DoDamageCheck(GameObject target)
        {
            if (target == null || (Owner != null && target == Owner))
            {
                return false;
            }

            for (int i = 0; i < IgnoreTag.Count; i++)
            {
                if (target.CompareTag(IgnoreTag[i]))
                {
                    return false;
                }
            }

            if (TargetTag == null || TargetTag.Length == 0)
            {
                return true;
            }

            for (int i = 0; i < TargetTag.Length; i++)
            {
                if (target.CompareTag(TargetTag[i]))
                {
                    return true;
                }
            }
            return false;
        }

        public void NormalDamage(GameObject hit)
        {
            int accessoryNo = AccessoryInformation.GetAccesoryNo(hit.tag);
            if (!AccessoryInformation.IsDamageApplicable(accessoryNo))
            {
                return;
            }

            hit.transform.root.SendMessage("Damage", new DamageParameters
            {
                damage = damage,
                detectedAccessoryNo = accessoryNo,
                sourceId = sourceWeaponId,
                originalSource = Owner != null ? Owner.transform : null,
                damageType = damageType
            }, SendMessageOptions.DontRequireReceiver);
        }
    }
}
