/*
 * Makes sure an alpha-aware raycaster exists: on enable, also in edit mode, if the scene has no
 * AlphaRaycaster, one is added to the first Canvas found and set to SelectiveMode.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

[AddComponentMenu("Event/Alpha Check")]
[ExecuteInEditMode]
public class AlphaCheck : MonoBehaviour
{
    [Tooltip("Below that value of alpha this component won't react to raycast.")]
    [Range(0f, 1f)]
    public float AlphaThreshold = 0.9f;

    [Tooltip("Include material tint color when checking alpha.")]
    public bool IncludeMaterialAlpha;

    void OnEnable()
    {

        if (!FindObjectOfType<AlphaRaycaster>())
        {
            var canvas = FindObjectOfType<Canvas>();
            // Without any Canvas, nothing is added.
            if (!canvas) return;


            var raycaster = canvas.gameObject.AddComponent<AlphaRaycaster>();
            raycaster.SelectiveMode = true;

        }
    }

}
