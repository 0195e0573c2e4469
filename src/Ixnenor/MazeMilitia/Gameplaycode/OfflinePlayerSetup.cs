/*
 * Spawns the offline player. Awake fetches the offline player prefab from the PrefabManager. Start
 * instantiates it at the spawn point and copies this component's wait times and its weapon and
 * tutorial flags onto the new instance.
 */
namespace Ixnenor.MazeMilitia.Gameplaycode
{
    using UnityEngine;

    public class OfflinePlayerSetup : MonoBehaviour
    {
        public float playerManagerWaitTime = 1.0f;
        public float playerManagerServerWaitTime;

        public float weaponManagerWaitTime = 1.0f;
        public bool initWeaponEarly = true;

        public bool isTutorial;

        public Transform spawnPoint;

        public PlayerManager player;

        private void Awake()
        {
            player = PrefabManager.Instance.GetOfflinePlayerPrefab();
        }

        private void Start()
        {
            // Without a spawn point nothing is spawned, and player still refers to the prefab.
            if (spawnPoint != null)
            {
                // Reassigning player replaces the prefab reference with the spawned instance, so
                // the settings below go to the instance and not to the prefab.
                player = Instantiate(player.gameObject, spawnPoint.position, spawnPoint.rotation).GetComponent<PlayerManager>();
                player.playerId.Mediator.Id = 0;
                player.waitTime = playerManagerWaitTime;
                player.serverExtraWaitTime = playerManagerServerWaitTime;
                player.weaponManager.timeToWaitBeforeWeaponInit = weaponManagerWaitTime;
                player.autoFireRequired = true;

                // The initializer is optional; the two flags are copied only when the instance has
                // one.
                var initializer = player.GetComponent<PlayerInitializer>();
                if (initializer)
                {
                    initializer.initWeaponEarly = initWeaponEarly;
                    initializer.isTutorial = isTutorial;
                }
            }
        }
    }
}
