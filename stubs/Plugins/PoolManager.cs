// Stand-in for PoolManager (PathologicalGames): named SpawnPools that reuse inactive instances of their prefabs.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
    }

    public class PrefabPool
    {
        public Transform prefab;
        public int preloadAmount = 1;
        public int preloadFrames = 2;
        public int cullAbove = 50;
        public int cullDelay = 60;
        public SpawnPool spawnPool;
        public readonly List<Transform> spawned = new List<Transform>();
        public readonly List<Transform> despawned = new List<Transform>();
        private float _cullAt = -1f;

        public PrefabPool()
        {
        }

        public PrefabPool(Transform prefab)
        {
            this.prefab = prefab;
        }

        public int totalCount { get { return spawned.Count + despawned.Count; } }

        public void PreloadInstances()
        {
            while (totalCount < preloadAmount)
            {
                Transform instance = NewInstance(prefab.position, prefab.rotation);
                instance.gameObject.SetActive(false);
                despawned.Add(instance);
            }
        }

        // Destroys despawned instances above cullAbove once cullDelay seconds have passed.
        public void StartCullDespawn()
        {
            _cullAt = Time.time + cullDelay;
        }

        internal void Tick()
        {
            despawned.RemoveAll(t => t == null);
            spawned.RemoveAll(t => t == null);
            if (_cullAt < 0f || Time.time < _cullAt) return;
            _cullAt = -1f;
            while (totalCount > cullAbove && despawned.Count > 0)
            {
                Transform instance = despawned[despawned.Count - 1];
                despawned.RemoveAt(despawned.Count - 1);
                Object.Destroy(instance.gameObject);
            }
        }

        internal Transform Spawn(Vector3 position, Quaternion rotation, Transform parent)
        {
            despawned.RemoveAll(t => t == null);
            Transform instance;
            if (despawned.Count > 0)
            {
                instance = despawned[despawned.Count - 1];
                despawned.RemoveAt(despawned.Count - 1);
            }
            else
            {
                instance = NewInstance(position, rotation);
            }
            instance.SetParent(parent != null ? parent : spawnPool.dontReparent ? null : spawnPool.transform);
            instance.position = position;
            instance.rotation = rotation;
            spawned.Add(instance);
            // Activation is the only notice an instance gets. PoolManager broadcasts OnSpawned
            // here and OnDespawned on despawn, but this stub sends neither message.
            instance.gameObject.SetActive(true);
            return instance;
        }

        internal bool Despawn(Transform instance)
        {
            if (!spawned.Remove(instance)) return false;
            instance.gameObject.SetActive(false);
            instance.SetParent(spawnPool.transform);
            despawned.Add(instance);
            // Culling is scheduled whenever the count passes cullAbove. PoolManager only culls
            // when the prefab pool's cullDespawned option is on, and it is off by default.
            if (totalCount > cullAbove && _cullAt < 0f) StartCullDespawn();
            return true;
        }

        // A new instance wakes (Awake, OnEnable) at the pose it is spawned at.
        private Transform NewInstance(Vector3 position, Quaternion rotation)
        {
            Transform instance = Object.Instantiate(prefab, position, rotation, spawnPool.transform);
            instance.name = prefab.name + (totalCount + 1).ToString("000");
            return instance;
        }
    }

    // Registers itself in PoolManager.Pools under poolName (the GameObject's name when left empty).
    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";
        // spawned instances stay at the scene's root instead of under the pool
        public bool dontReparent;
        public List<PrefabPool> _perPrefabPoolOptions = new List<PrefabPool>();
        public readonly Dictionary<string, PrefabPool> prefabPools = new Dictionary<string, PrefabPool>();

        private void Awake()
        {
            // The GameObject's name is used as it is. PoolManager's default removes the word
            // "Pool" from that name.
            if (string.IsNullOrEmpty(poolName)) poolName = gameObject.name;
            PoolManager.Pools[poolName] = this;
            foreach (PrefabPool prefabPool in _perPrefabPoolOptions)
            {
                CreatePrefabPool(prefabPool);
                prefabPool.PreloadInstances();
            }
        }

        private void Update()
        {
            foreach (PrefabPool prefabPool in new List<PrefabPool>(prefabPools.Values)) prefabPool.Tick();
        }

        private void OnDestroy()
        {
            SpawnPool registered;
            if (PoolManager.Pools.TryGetValue(poolName, out registered) && registered == this) PoolManager.Pools.Remove(poolName);
        }

        public void CreatePrefabPool(PrefabPool prefabPool)
        {
            prefabPool.spawnPool = this;
            prefabPools[prefabPool.prefab.name] = prefabPool;
        }

        private PrefabPool PoolOf(Transform prefab)
        {
            PrefabPool prefabPool;
            if (!prefabPools.TryGetValue(prefab.name, out prefabPool))
            {
                prefabPool = new PrefabPool(prefab);
                CreatePrefabPool(prefabPool);
            }
            return prefabPool;
        }

        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot, Transform parent)
        {
            return PoolOf(prefab).Spawn(pos, rot, parent);
        }

        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
        {
            return Spawn(prefab, pos, rot, null);
        }

        public Transform Spawn(Transform prefab, Transform parent)
        {
            return Spawn(prefab, prefab.position, prefab.rotation, parent);
        }

        public Transform Spawn(GameObject prefab, Vector3 pos, Quaternion rot, Transform parent)
        {
            return Spawn(prefab.transform, pos, rot, parent);
        }

        public Transform Spawn(GameObject prefab, Vector3 pos, Quaternion rot)
        {
            return Spawn(prefab.transform, pos, rot, null);
        }

        public Transform Spawn(GameObject prefab, Transform parent)
        {
            return Spawn(prefab.transform, parent);
        }

        // By the name of a prefab this pool already holds.
        public Transform Spawn(string prefabName, Vector3 pos, Quaternion rot)
        {
            PrefabPool prefabPool;
            if (!prefabPools.TryGetValue(prefabName, out prefabPool))
            {
                Debug.LogError("SpawnPool " + poolName + " has no prefab named " + prefabName);
                return null;
            }
            return prefabPool.Spawn(pos, rot, null);
        }

        public void Despawn(Transform instance)
        {
            foreach (PrefabPool prefabPool in prefabPools.Values)
            {
                if (prefabPool.Despawn(instance)) return;
            }
            Debug.LogWarning("SpawnPool " + poolName + ": " + instance.name + " was not spawned by this pool; destroying it");
            // This stub destroys an instance it did not spawn. PoolManager logs an error and
            // leaves the object untouched.
            Object.Destroy(instance.gameObject);
        }
    }
}
