// Stand-in for UGUI MiniMap (bl_MiniMap, bl_MiniMapItem): no map is drawn; the components keep the target, texture and item visibility the game sets.
using System;
using UnityEngine;

public class bl_MiniMap : MonoBehaviour
{
    public Transform m_Target;
    public Texture MapTexture;
    public bool isMinimapEnabled = true;
    public event Action<bool> minimapSwitched;

    public void SetMinimap()
    {
        if (m_Target != null) transform.position = new Vector3(m_Target.position.x, transform.position.y, m_Target.position.z);
    }

    public void EnableMinimap(bool enable)
    {
        isMinimapEnabled = enable;
        gameObject.SetActive(enable);
    }

    private void LateUpdate()
    {
        SetMinimap();
    }
}

public class bl_MiniMapItem : MonoBehaviour
{
    public bool isItemVisible = true;

    public void ShowItem()
    {
        isItemVisible = true;
    }

    public void HideItem()
    {
        isItemVisible = false;
    }

    public void OnPlayerDied()
    {
        HideItem();
    }

    public void OnPlayerRespawn()
    {
        ShowItem();
    }
}
