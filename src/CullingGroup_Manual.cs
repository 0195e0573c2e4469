using UnityEngine;

/// <summary>
/// A group of objects culled together, listed by a CullingArea_Manual.
/// </summary>
public class CullingGroup_Manual : MonoBehaviour
{
}
