/*
 * Hit-scan shooter on a player's view camera (the weapons' rayfirer). The active weapon copies
 * its damage, force, Range, spread (Inaccuracy) and pellet count here. fire() casts
 * projectilecount rays along the camera's forward axis, each turned by a random spread, and
 * fireMelee() casts one short thick ray; a hit body is pushed by force, and its root gets the
 * "Damage" message with DamageParameters (damage, accessory hit, current weapon id, shooter) unless
 * the hit collider is an accessory that takes no damage. A local player's bullet on another
 * player's copy goes instead through the shooter's BasicLauncherShooter.SendBulletHit, so that the
 * player's owner takes it (melee hits come through the replayed swing). With showDamage off
 * (crossbow, whose arrows deal the damage) the rays only aim. SetMask leaves out the shooter's own layer: "Player"
 * for the local player, "Body" for other players' copies. fireEvent is raised on every shot, and
 * fire() hands the shot to the player's weaponselector, which sends the local player's to the others.
 */
using PathologicalGames;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class raycastfire : MonobehaviorBase
    {
        public delegate void FireEvent();

        public float damage = 20f;
        public float force = 500f;
        public float Range = 100f;
        public float inaccuracy = 0.02f;
        public int projectilecount = 1;
        public bool showDamage = true;
        public float meleeRadius = 0.3f;
        public LayerMask mask = Physics.DefaultRaycastLayers;
        public GameObject impactEffect;
        public GameObject bloodEffect;

        public FireEvent fireEvent;

        private WeaponManager _weaponManager;
        private weaponselector _inventory;

        public float Inaccuracy
        {
            get
            {
                return inaccuracy;
            }
            set
            {
                inaccuracy = value;
            }
        }

        void Awake()
        {
            _weaponManager = GetComponentInParent<WeaponManager>();
            _inventory = GetComponentInParent<weaponselector>();
        }

        public void SetMask(bool isLocalPlayer)
        {
            mask = Utility.RemoveLayerFromMask(mask, isLocalPlayer ? "Player" : "Body");
        }

        public void fire()
        {
            OnFireEvent();
            _inventory.FireWeapon();
            RaycastHit hit;
            for (int i = 0; i < Mathf.Max(1, projectilecount); i++)
            {
                Vector2 spread = Random.insideUnitCircle * inaccuracy;
                Vector3 direction = (myTransform.forward + myTransform.right * spread.x + myTransform.up * spread.y).normalized;
                if (Physics.Raycast(myTransform.position, direction, out hit, Range, mask, QueryTriggerInteraction.Ignore))
                {
                    OnHit(hit, direction, DamageParameters.DamageType.bullet);
                }
            }
        }

        public void fireMelee()
        {
            OnFireEvent();
            RaycastHit hit;
            if (Physics.SphereCast(myTransform.position, meleeRadius, myTransform.forward, out hit, Range, mask, QueryTriggerInteraction.Ignore))
            {
                OnHit(hit, myTransform.forward, DamageParameters.DamageType.melee);
            }
        }

        private void OnHit(RaycastHit hit, Vector3 direction, DamageParameters.DamageType damageType)
        {
            if (hit.collider == null || hit.transform.root == myTransform.root)
            {
                return;
            }

            if (hit.rigidbody != null)
            {
                hit.rigidbody.AddForceAtPosition(direction * force, hit.point);
            }

            if (!showDamage)
            {
                return;
            }

            Transform root = hit.transform.root;
            bool isCharacter = root.CompareTag("Player") || root.CompareTag("Enemy");
            int accessoryNo = AccessoryInformation.GetAccesoryNo(hit.collider.tag);
            SpawnEffect(isCharacter && AccessoryInformation.IsDamageApplicable(accessoryNo) ? bloodEffect : impactEffect, hit);
            if (isCharacter && !AccessoryInformation.IsDamageApplicable(accessoryNo))
            {
                return;
            }

            // A local player's bullet on another player's copy goes to that player's owner as a bullet hit.
            PlayerManager target = root.GetComponent<PlayerManager>();
            BasicLauncherShooter shooter = myTransform.root.GetComponent<BasicLauncherShooter>();
            if (damageType == DamageParameters.DamageType.bullet && target != null && !target.IsLocalPlayer() && !target.IsAI
                && shooter != null && shooter.IsLocalPlayer())
            {
                shooter.SendBulletHit(target.playerId.Id, 1);
                return;
            }

            root.SendMessage("Damage", new DamageParameters
            {
                damage = damage,
                detectedAccessoryNo = accessoryNo,
                sourceId = GetCurrentWeaponId(),
                originalSource = myTransform.root,
                damageType = damageType
            }, SendMessageOptions.DontRequireReceiver);
        }

        private byte GetCurrentWeaponId()
        {
            if (_weaponManager != null && _weaponManager.currentWeapon != null)
            {
                return _weaponManager.currentWeapon.weaponId;
            }
            return 0;
        }

        private void SpawnEffect(GameObject effect, RaycastHit hit)
        {
            if (effect != null && PoolManager.Pools.ContainsKey("Bullet"))
            {
                PoolManager.Pools["Bullet"].Spawn(effect, hit.point, Quaternion.LookRotation(hit.normal));
            }
        }

        private void OnFireEvent()
        {
            if (fireEvent != null)
            {
                fireEvent();
            }
        }
    }
}
