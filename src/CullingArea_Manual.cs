/*
 * Defines a scene area that lists its culling groups, each with its own options, and draws as a
 * gizmo cube when selected.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CullingAreaGroupSettings
{
  public CullingGroup_Manual script;
  public CullingOptions cullingOptions;
  public bool hideFromEditor;
}

//managing groups
public class CullingArea_Manual : MonoBehaviour
{
  [SerializeField]
  public List<CullingAreaGroupSettings> groupsList;

  public Color gizmoColor;

  private void OnDrawGizmosSelected()
  {
    Gizmos.color = gizmoColor;
    // The cube sits at the world position with localScale as its size, so the area's rotation is
    // not shown.
    Gizmos.DrawCube(transform.position, transform.localScale);
  }
}
