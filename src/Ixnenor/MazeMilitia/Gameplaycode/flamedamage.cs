/*
 * Damages players standing in a flame trigger on every frame. OnTriggerStay registers each player
 * root once, keeping its PlayerManager at the same index in a second list. Update drops entries
 * whose collider is off, whose object is gone or inactive, or whose player is dead, and damages
 * the rest. OnTriggerExit removes a leaving player, and both lists are cleared on disable.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class flamedamage : MonoBehaviour
    {
        public GameObject owner;
        public CapsuleCollider damageCollider;
        public float damage = 5.0f;
        public bool selfDamage = true;
        public List<ParticleSystem> particleSystems = new List<ParticleSystem>();
        float _deltaTime;
        /// <summary>
        /// These are parallel lists: index i in each refers to the same player, so every add and
        /// remove must touch both.
        /// </summary>
        private List<Transform> _tempList = new List<Transform>();
        private List<PlayerManager> _tempPlayerList = new List<PlayerManager>();
        private IPlayerObjectProvider playerObjectProvider = new PlayerObjectProviderFromGameManager();

        void Update()
        {
            // Damage per frame is deltaTime × 800, about 800 per second at any frame rate; at 60
            // fps each frame deals about 13.3.
            _deltaTime = Time.deltaTime;
            for (var i = 0; i < _tempList.Count; i++)
            {
                if (!damageCollider.enabled ||
                    _tempList[i] == null ||
                    (_tempPlayerList[i] != null && !_tempPlayerList[i].IsAlive()) ||
                    (_tempList[i] != null && !_tempList[i].gameObject.activeInHierarchy))
                {
                    _tempList.RemoveAt(i);
                    _tempPlayerList.RemoveAt(i);
                    // Stepping i back makes sure the entry that slides into the removed slot is
                    // not skipped.
                    i--;
                    continue;
                }

                SendDamage(_tempPlayerList[i]);
            }
        }
        void OnDisable()
        {
            _tempList.Clear();
            _tempPlayerList.Clear();
        }

        public void OnTriggerExit(Collider other)
        {
            if (other.transform.root.CompareTag("Player"))
            {
                int index = _tempList.IndexOf(other.transform.root);
                if (index != -1)
                {
                    _tempList.RemoveAt(index);
                    _tempPlayerList.RemoveAt(index);
                }

            }
        }

        public void OnTriggerStay(Collider other)
        {
            if (other.transform.root.CompareTag("Player"))
            {
                if (_tempList.Contains(other.transform.root))
                {
                    return;
                }

                PlayerManager player = playerObjectProvider.GetPlayer(other.transform.root.name);
                if (player != null)
                {
                    _tempList.Add(other.transform.root);
                    _tempPlayerList.Add(player);
                }
            }
        }

        private void SendDamage(PlayerManager player)
        {
            if (owner != null)
            {
                // With selfDamage off, the owner's own player is spared. Nothing is dealt at all
                // while owner is null.
                if (selfDamage == false && player.transform == owner.transform)
                {
                    return;
                }

                if (player != null)
                {
                    player.GasDamage(new DamageParameters()
                    {
                        damage = _deltaTime * 800.0f,
                        sourceId = sourceWeaponId,
                        originalSource = owner.transform,
                        damageType = DamageParameters.DamageType.particle
                    });
                }
            }

        }
        [HideInInspector] public byte sourceWeaponId;
    }
}
