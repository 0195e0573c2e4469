/*
 * Hides the pickup object onTimeValue seconds after each enable, using a MovementEffects
 * coroutine. The old handle is killed on both enable and disable, so a re-enabled pickup restarts
 * a single timer instead of stacking them.
 */
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;

public class GunPickupObjectHandle : MonoBehaviour
{
    CoroutineHandle gunPickupCoroutine;
    public float onTimeValue = 5.0f;

    void OnEnable()
    {
        Timing.KillCoroutines(gunPickupCoroutine);
        gunPickupCoroutine = Timing.RunCoroutine(GunPickUpTimer());
    }

    void OnDisable()
    {
        Timing.KillCoroutines(gunPickupCoroutine);
    }

    IEnumerator<float> GunPickUpTimer()
    {
        yield return Timing.WaitForSeconds(onTimeValue);
        gameObject.SetActive(false);
    }
}
