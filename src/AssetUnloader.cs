/*
 * On a gun model shown in the menus or in a player's hands: before the model is destroyed,
 * UnloadAllRelatedAssets frees the textures, materials and meshes it loaded, so they do not stay
 * in memory after it.
 */
using UnityEngine;

public class AssetUnloader : MonoBehaviour
{
    public void UnloadAllRelatedAssets()
    {
        Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < renderers.Length; i++)
        {
            Material[] materials = renderers[i].sharedMaterials;
            for (int j = 0; j < materials.Length; j++)
            {
                if (materials[j] != null && materials[j].mainTexture != null)
                {
                    Resources.UnloadAsset(materials[j].mainTexture);
                }
            }
        }

        MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>(true);
        for (int i = 0; i < meshFilters.Length; i++)
        {
            if (meshFilters[i].sharedMesh != null)
            {
                Resources.UnloadAsset(meshFilters[i].sharedMesh);
            }
        }
    }
}
