/// <summary>
/// Per-group culling settings of a CullingArea_Manual.
/// </summary>
[System.Serializable]
public class CullingOptions
{
}
