using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// Renderers that share one material, loaded by name from Resources (RuntimeTextureManager).
    /// </summary>
    [Serializable]
    public class RendererMaterialPair
    {
        public List<Renderer> renderers = new List<Renderer>();
        public string materialName;
    }
}
