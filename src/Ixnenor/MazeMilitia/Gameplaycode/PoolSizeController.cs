/*
 * Applies per-prefab preload and cull limits to the PoolManager pool named "Bullet". Each PoolItem
 * entry is matched to a prefab pool by its prefab's name. If the pool has no prefab pool of that
 * name, one is created, configured and preloaded; otherwise the existing one just takes the new
 * limits. The enable path uses the active-state fields. SetPoolLimitsOnDisable, gated by
 * controlSizeOnDisable, gives matching pools the inactive-state fields and starts culling. Nothing
 * happens when PoolManager has no "Bullet" pool.
 */
using System;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;


namespace Ixnenor.MazeMilitia.Gameplaycode
{
	public class PoolSizeController : MonoBehaviour
	{
		[Serializable]
		public struct PoolItem
		{
			public Transform prefab;
			public int preloadAmount;
			public int destroyThresholdWhenActive;
			public int destroyThresholdWhenInActive;
			public int destroyDelayWhenActive;
			public int destroyDelayWhenInActive;
		}

		/// <summary>
		/// Starts with one blank entry, and every entry needs its prefab assigned, because both
		/// paths read prefab.name to find the pool.
		/// </summary>
		public List<PoolItem> poolItems = new List<PoolItem>() { new PoolItem() };
		public bool controlSizeOnDisable = true;

        private void SetPoolLimitsOnEnable()
        {
            if (PoolManager.Pools != null && PoolManager.Pools.ContainsKey("Bullet"))
            {
                for (int i = 0; i < poolItems.Count; i++)
                {
                    PrefabPool tempPrefabPool;
                        if (!PoolManager.Pools["Bullet"].prefabPools.ContainsKey(poolItems[i].prefab.name))
                        {
                            tempPrefabPool = new PrefabPool(poolItems[i].prefab);
                            // Limits are set before CreatePrefabPool registers the pool, so it is
                            // added with them; only a newly created pool is preloaded here.
                            SetPrefabPoolDataOnEnable(ref tempPrefabPool, i);
                            PoolManager.Pools["Bullet"].CreatePrefabPool(tempPrefabPool);
                            tempPrefabPool.PreloadInstances();
                        }
                        else
                        {
                            tempPrefabPool = PoolManager.Pools["Bullet"].prefabPools[poolItems[i].prefab.name];
                            SetPrefabPoolDataOnEnable(ref tempPrefabPool, i);
                        }
                }
            }
        }

		/// <summary>
		/// preloadAmount feeds both preloadAmount and preloadFrames, so an entry with 10 sets both
		/// values to 10.
		/// </summary>
		private void SetPrefabPoolDataOnEnable(ref PrefabPool prefabPool, int poolItemIdex)
		{
			prefabPool.preloadAmount = poolItems[poolItemIdex].preloadAmount;
			prefabPool.cullAbove = poolItems[poolItemIdex].destroyThresholdWhenActive;
			prefabPool.cullDelay = poolItems[poolItemIdex].destroyDelayWhenActive;
			prefabPool.preloadFrames = poolItems[poolItemIdex].preloadAmount;
		}

		private void SetPoolLimitsOnDisable()
		{
			if (PoolManager.Pools!=null && PoolManager.Pools.ContainsKey("Bullet") && controlSizeOnDisable)
			{
				for (int i = 0; i < poolItems.Count; i++)
				{
					// Prefabs that never got a pool are skipped, so this path never creates one.
					if (!PoolManager.Pools["Bullet"].prefabPools.ContainsKey(poolItems[i].prefab.name))
						continue;

					var tempPrefabPool = PoolManager.Pools["Bullet"].prefabPools[poolItems[i].prefab.name];
					tempPrefabPool.cullAbove = poolItems[i].destroyThresholdWhenInActive;
					tempPrefabPool.cullDelay = poolItems[i].destroyDelayWhenInActive;

					tempPrefabPool.StartCullDespawn();
				}
			}
		}

		private void OnEnable()
		{
			this.InvokeActionCancelEnabled(SetPoolLimitsOnEnable, 0.1f);
		}

		private void OnDisable()
		{
        }
	}

}
