/*
 * Spawns enemies from the "Enemy" pool at random children of a waypoint root. At Start it places
 * up to noOfEnemiesToSpawn enemies at distinct waypoints, and it spawns one more each time
 * EnemyHealth raises enemyKilled. Killing an enemy shrinks it to zero with a tween, despawns it
 * after 0.6 s and restores its scale for reuse. It also keeps, for each player, a list of enemies
 * targeting that player, and EnemySight removes entries on trigger exit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PathologicalGames;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class EnemyManager : Singleton<EnemyManager>
    {
        public Transform wayPoints;
        public int noOfEnemiesToSpawn = 4;

        private SpawnPool _enemyPool;
        private List<Transform> _wayPointsList = new List<Transform>();

        private Dictionary<PlayerHealth, List<EnemyAI>> targetedPlayers =
            new Dictionary<PlayerHealth, List<EnemyAI>>();
        private void SpawnEnemy()
        {
            // Asks for one waypoint; with no waypoints the result is empty and indexing [0]
            // throws.
            var validSpawnpoint = PickRandom(_wayPointsList, 1)[0];
            _enemyPool.Spawn("Enemy", validSpawnpoint.position, Quaternion.identity);
        }

        public void KillEnemy(GameObject enemy)
        {
            StartCoroutine(Despawner(enemy));
        }

        IEnumerator Despawner(GameObject enemy)
        {
            LeanTween.scale(enemy, Vector3.zero, 0.5f).setEase(LeanTweenType.easeInOutElastic);
            // Waits slightly longer than the 0.5 s tween so the shrink finishes before the
            // despawn; scale is reset afterwards so the next spawn starts at full size.
            yield return new WaitForSeconds(0.6f);
            _enemyPool.Despawn(enemy.transform);
            enemy.transform.localScale = Vector3.one;
        }
        
        public void RegisterEnemyWithTargetPlayer(PlayerHealth player, EnemyAI enemy)
        {
            if (!targetedPlayers.ContainsKey(player))
            {
                targetedPlayers.Add(player,new List<EnemyAI>());
            }
            // Each enemy appears at most once in a player's list.
            if (!targetedPlayers[player].Contains(enemy))
            {
                targetedPlayers[player].Add(enemy);
            }
        }

        public void DeregisterEnemyWithTargetPlayer(PlayerHealth player, EnemyAI enemy)
        {
            // Unknown players are ignored, and emptied lists stay in the dictionary and report
            // zero.
            if (targetedPlayers.ContainsKey(player))
            {
                targetedPlayers[player].Remove(enemy);
            }
        }

        public int GetTargetingEnemiesforPlayer(PlayerHealth player)
        {
            return targetedPlayers.ContainsKey(player) ? targetedPlayers[player].Count : 0;
        }


        /// <summary>
        /// Partial Fisher–Yates shuffle over an index array: step k swaps a random index from k
        /// onward into slot k, so the picks are distinct. With 5 waypoints and 2 wanted, k=0 draws
        /// from 0..4 and k=1 from 1..4. Requests above the count are capped, so asking for 4 from 3
        /// waypoints yields 3.
        /// </summary>
        private List<T> PickRandom<T>(List<T> values, int num_values)
        {
            System.Random rng = new System.Random();

            if (num_values >= values.Count)
            {
                num_values = values.Count;
            }


            int[] indexes = Enumerable.Range(0, values.Count).ToArray();
            List<T> result = new List<T>();
            for (int k = 0; k < num_values; ++k)
            {
                int r = rng.Next(k, values.Count);
                int temp = indexes[k];
                indexes[k] = indexes[r];
                indexes[r] = temp;
                result.Add(values[indexes[k]]);
            }
            return result;
        }

        private void OnEnable()
        {
            // Subscribes to EnemyHealth's delegate, not to EnemyAI's delegate of the same name.
            EnemyHealth.enemyKilled += SpawnEnemy;
        }

        private void Start()
        {
            // SpawnEnemy relies on the pool found here by name.
            _enemyPool = PoolManager.Pools["Enemy"];
            for (int i = 0; i < wayPoints.childCount; i++)
            {
                _wayPointsList.Add(wayPoints.GetChild(i));
            }
            var pickedTargetPlayers = PickRandom(_wayPointsList, noOfEnemiesToSpawn);
            for (int i = 0; i < pickedTargetPlayers.Count; ++i)
            {
                _enemyPool.Spawn("Enemy", pickedTargetPlayers[i].position, Quaternion.identity);
            }
        }

        private void OnDisable()
        {
            EnemyHealth.enemyKilled -= SpawnEnemy;
        }
    }
}
