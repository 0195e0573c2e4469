/*
 * Returns a pooled object to the PathologicalGames pool named by poolName once it has been enabled
 * for delayTime seconds. The time is counted in Update.
 */
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class TimedDespawn : MonobehaviorBase
    {
        MovementEffects.CoroutineHandle despawnCoroutine;
        public float delayTime = 4f;
        public string poolName = "Bullet";

        private float t;
        void DespawnAfterTimeMethod()
        {
            PoolManager.Pools[poolName].Despawn(myTransform);
        }
        void OnEnable()
        {
            // The timer resets on every enable, so a respawned pool instance gets the full delay
            // again.
            t = 0;
        }

        void Update()
        {
            t += Time.deltaTime;
            if (t >= delayTime)
            {
                DespawnAfterTimeMethod();
            }
        }

        IEnumerator<float> DespawnAfterTime(float delayTime)
        {
            yield return MovementEffects.Timing.WaitForSeconds(delayTime);
        }
    }
}
