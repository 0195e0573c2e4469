/*
 * Re-enables the sibling LaserBeam component each time that component raises its scriptDisable
 * event.
 */
using UnityEngine;

using Ixnenor.MazeMilitia.Gameplaycode;

public class LaserEnabler : MonoBehaviour
{
    private void EnableLaserBeam()
    {
        GetComponent<LaserBeam>().enabled = true;
    }

    private void Start()
    {
        GetComponent<LaserBeam>().scriptDisable += EnableLaserBeam;
    }
}
