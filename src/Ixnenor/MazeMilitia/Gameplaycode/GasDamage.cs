/*
 * Damages every live player standing inside a gas trigger volume, every frame. OnTriggerStay
 * records each player root once in two index-aligned lists, finding its PlayerManager by the
 * collider's name, and OnTriggerExit removes entries from both lists at the same index. Update
 * drops destroyed, dead or inactive entries and damages the rest. OnDisable empties the lists so a
 * pooled cloud starts fresh.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class GasDamage : MonobehaviorBase
    {
        public GameObject owner;
        public byte sourceWeaponId;
        public float damage = 5.0f;
        public bool selfDamage = true;

        /// <summary>
        /// _tempList and _tempPlayerList must always change together, so index i in one matches
        /// index i in the other.
        /// </summary>
        List<Transform> _tempList = new List<Transform>();
        List<PlayerManager> _tempPlayerList = new List<PlayerManager>();
        private float _deltaTime;

        private IPlayerObjectProvider playerObjectProvider = new PlayerObjectProviderFromGameManager();

        void Update()
        {
            _deltaTime = Time.deltaTime;
            for (int i = 0; i < _tempList.Count; i++)
            {
                if (!_tempList[i] || (_tempPlayerList[i] != null && !_tempPlayerList[i].IsAlive()) || (_tempList[i] != null && !_tempList[i].gameObject.activeInHierarchy))
                {
                    _tempList.RemoveAt(i);
                    _tempPlayerList.RemoveAt(i);
                    i--;
                }
                else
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
                    return;

                PlayerManager p = playerObjectProvider.GetPlayer(other.transform.root.name);
                if (p != null)
                {
                    _tempList.Add(other.transform.root);
                    _tempPlayerList.Add(p);
                }
            }
        }

        void SendDamage(PlayerManager player)
        {
            // With no owner set, nobody is damaged; with selfDamage false, the owner's own player
            // is skipped.
            if (owner != null)
            {
                if (!selfDamage && player.transform == owner.transform)
                    return;

                // Damage is _deltaTime * damage, so damage per second whatever the frame rate.
                if (player != null)
                    player.GasDamage(new DamageParameters() { damage = _deltaTime * damage, sourceId = sourceWeaponId, originalSource = owner.transform, damageType = DamageParameters.DamageType.particle });
            }
        }
    }
}
