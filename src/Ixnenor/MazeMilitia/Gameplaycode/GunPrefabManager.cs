/*
 * Singleton that loads weapon prefabs from Resources, caches them by name and creates instances.
 * It can also destroy an instance after a delay, first unloading its related assets when the
 * instance carries an AssetUnloader.
 */
namespace Ixnenor.MazeMilitia.Gameplaycode
{
    using MovementEffects;
    using PathologicalGames;
    using System.Collections.Generic;
    using UnityEngine;

    public class GunPrefabManager : MonoBehaviour
    {
        public static GunPrefabManager Instance;

        private readonly string fpsString = "FPS";
        private readonly string prefabString = "Prefab";
        private Dictionary<string, GameObject> _weaponPrefabs = new Dictionary<string, GameObject>();

        public GameObject GetWeaponOfName(string weaponName, bool isFps = false, Transform parent = null)
        {
            // For weaponName "Rifle" with isFps set, the cache key is "RifleFPS" and the resource
            // loaded is "RiflePrefabFPS".
            var key = weaponName + (isFps ? fpsString : string.Empty);
            if (!_weaponPrefabs.ContainsKey(key))
            {
                var fileName = weaponName + prefabString + (isFps ? fpsString : string.Empty);
                // A failed load is cached as null as well, so a missing resource is not loaded
                // again and later calls return null.
                _weaponPrefabs.Add(key, Resources.Load<GameObject>(fileName));
            }

            GameObject gunObject = null;
            if (_weaponPrefabs[key] != null)
                gunObject = parent == null ? Instantiate(_weaponPrefabs[key]) : Instantiate(_weaponPrefabs[key],parent,false);
            return gunObject;
        }

        public CoroutineHandle StartDestroyCoroutine(GameObject gun, float timeToWait)
        {
            // Returns the handle that StopDestroyCoroutine takes to cancel the pending
            // destruction.
            return Timing.RunCoroutine(DestroyGunAfterSomeTimeCoroutine(gun, timeToWait));
        }

        public void StopDestroyCoroutine(CoroutineHandle coroutine)
        {
            Timing.KillCoroutines(coroutine);
        }

        private void Awake()
        {
            Utility.InitializeSingleton(ref Instance, this, true);
        }

        public IEnumerator<float> DestroyGunAfterSomeTimeCoroutine(GameObject gun, float timeToWait)
        {
            yield return Timing.WaitForSeconds(timeToWait);
            if (gun != null) {
                AssetUnloader assetUnloader = gun.GetComponent<AssetUnloader>();
                if(assetUnloader!=null)
                    assetUnloader.GetComponent<AssetUnloader>().UnloadAllRelatedAssets();
                Destroy(gun);
            }
        }
    }
}
