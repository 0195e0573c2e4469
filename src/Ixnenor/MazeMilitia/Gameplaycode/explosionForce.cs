/*
 * Applies a one-time explosion that damages players within a radius, reduced linearly with
 * horizontal distance. Each time it is enabled, a coroutine defers the blast briefly, then plays
 * particles and sound and applies the damage once. A TimedDespawn, added if missing, removes the
 * object after waitTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class explosionForce : MonoBehaviour
    {
        public float radius = 5.0F;
        public float power = 200.0F;

        public float waitTime = 5.0f;
        public GameObject owner;
        public Vector3 myrotation;
        public LayerMask mask;
        public float damage = 150.0f;
        [HideInInspector] public byte sourceWeaponId;
        public ParticleSystem _particleSystem;
        private IPlayerObjectProvider playerObjectProvider = new PlayerObjectProviderFromGameManager();

        void Awake()
        {
            _particleSystem = GetComponent<ParticleSystem>();
            var despawn = GetComponent<TimedDespawn>();
            if (despawn == null)
            {
                despawn = gameObject.AddComponent<TimedDespawn>();
            }
            despawn.delayTime = waitTime;

        }

        void OnEnable()
        {
            StartCoroutine(EffectStater());
        }

        IEnumerator EffectStater()
        {
            // Waiting zero seconds still pushes the blast past the enabling call, so fields set
            // right after spawning, such as owner, damage and sourceWeaponId, are in place.
            yield return new WaitForSeconds(0.0f);
            DebugHelper.Log("Explosion Enabled : " + gameObject.name);
            ExplosionEffect();
        }

        void ExplosionEffect()
        {
            if (gameObject.activeInHierarchy)
            {
                _particleSystem.Play();
                bool validityCheck = true;
                transform.rotation = Quaternion.Euler(myrotation);
                AudioManager.Instance.PlaySFX("explosion", transform, 100.0f);
                Vector3 explosionPos = transform.position;
                Collider[] colliders = Physics.OverlapSphere(explosionPos, radius);
                // Each hit root is recorded, so a body with many colliders is damaged only once.
                List<Transform> components = new List<Transform>();
                for (int i = 0; i < colliders.Length; i++)
                {
                    var hit = colliders[i];
                    validityCheck = true;
                    if (components.Contains(hit.transform.root))
                    {
                        continue;
                    }
                    components.Add(hit.transform.root);
                    // For players and enemies, the hit collider's tag selects an accessory. If
                    // AccessoryInformation marks it as not damage-applicable, no damage is dealt.
                    if (hit.transform.root.CompareTag("Player") || hit.transform.root.CompareTag("Enemy"))
                    {
                        int accNo = AccessoryInformation.GetAccesoryNo(hit.tag);
                        if (!AccessoryInformation.IsDamageApplicable(accNo))
                        {
                            validityCheck = false;
                        }
                    }

                    if (validityCheck)
                    {
                        PlayerManager player = playerObjectProvider.GetPlayer(hit.transform.root.name);
                        // Damage uses the horizontal distance to the root. With damage 150, radius
                        // 5 and a target 2 units away: 150 × (1 − 2/5) = 90.
                        Vector3 gohero = hit.transform.root.position;
                        gohero.y = transform.position.y;
                        if (player)
                        {
                            player.Damage(new DamageParameters()
                            {
                                damage = damage * Mathf.Max(0.0f, 1.0f - (Vector3.Distance(transform.position, gohero) / radius)),
                                sourceId = sourceWeaponId,
                                originalSource = owner.transform,
                                damageType = DamageParameters.DamageType.explosion
                            });
                        }

                    }
                }
            }
        }

        void OnDisable()
        {
            _particleSystem.Stop();
        }
    }
}
