/*
 * Assigns materials, loaded by name from Resources, to groups of renderers each time the component
 * is enabled. Each pair gets one fresh copy of its material, which all renderers in that pair
 * share. UnloadMaterials clears the first renderer of each pair and releases its material's main
 * texture.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class RuntimeTextureManager : MonoBehaviour
    {

        public List<RendererMaterialPair> rendererMaterialPairs = new List<RendererMaterialPair>();

        private readonly List<Material> createdMaterials = new List<Material>();

        private void OnEnable()
        {
            LoadMaterials();
        }

        private void OnDisable()
        {

        }

        private void OnDestroy()
        {
            ReleaseCreatedMaterials();
        }

        private void ReleaseCreatedMaterials()
        {
            for (int i = 0; i < createdMaterials.Count; i++)
            {
                if (createdMaterials[i] != null)
                {
                    Destroy(createdMaterials[i]);
                }
            }
            createdMaterials.Clear();
        }

        private void LoadMaterials()
        {
            ReleaseCreatedMaterials();
            for (int i = 0; i < rendererMaterialPairs.Count; i++)
            {
                if (rendererMaterialPairs[i].renderers != null)
                {
                    // The material name must resolve to a Material under Resources, and each
                    // enable makes a new copy per pair.
                    Material tempMat = Instantiate(Resources.Load<Material>(rendererMaterialPairs[i].materialName));
                    createdMaterials.Add(tempMat);
                    for (int k = 0; k < rendererMaterialPairs[i].renderers.Count; k++)
                    {
                        Renderer tempRenderer = rendererMaterialPairs[i].renderers[k];
                        tempRenderer.material = tempMat;
                    }
                }
            }
        }

        private void UnloadMaterials()
        {
            for (int i = 0; i < rendererMaterialPairs.Count; i++)
            {
                if (rendererMaterialPairs[i].renderers != null)
                {
                    if (rendererMaterialPairs[i].renderers.Count > 0)
                    {
                        // Renderer.material returns this renderer's own material instance; only
                        // renderers[0] is cleared, and the other renderers in the pair keep
                        // theirs.
                        Material tempMat = rendererMaterialPairs[i].renderers[0].material;
                        rendererMaterialPairs[i].renderers[0].material = null;
                        Resources.UnloadAsset(tempMat.mainTexture);
                        tempMat.mainTexture = null;
                    }
                }
            }
        }

    }
}
