/*
 * Caches its own Transform in a public field during Awake.
 */
using UnityEngine;

public class FlashlightHelper : MonoBehaviour
{
    public Transform myTransform;

    void Awake()
    {
        myTransform = transform;
    }
}
