/*
 * Serves textures by name from an Inspector list and keeps track of what it has handed out so it
 * can be released. Awake builds the name lookup. SetTexture puts a texture on a renderer's
 * material and records both, and DeleteTexture clears one recorded renderer. CleanUp clears all
 * renderers, empties the lookups and unloads the recorded textures.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class TextureReferencesByName : MonoBehaviour
    {

        [Serializable]
        public class TexturePair
        {
            public string m_TextureName;
            public Texture2D m_texture;

        }

        List<Texture> m_assets = new List<Texture>();
        List<Renderer> m_atlasReferences = new List<Renderer>();
        public List<TexturePair> m_texturesList = new List<TexturePair>();
        Dictionary<string, Texture2D> m_atlasTextures = new Dictionary<string, Texture2D>();

        void Awake()
        {
            m_atlasReferences = new List<Renderer>();
            m_atlasTextures = new Dictionary<string, Texture2D>();
            foreach (TexturePair currPair in m_texturesList)
            {
                // Add throws on a repeated name, so texture names in m_texturesList must be
                // unique.
                m_atlasTextures.Add(currPair.m_TextureName, currPair.m_texture);
            }

            
        }

        /// <summary>
        /// Returns null for an unknown name, and SetTexture then clears the renderer's texture.
        /// </summary>
        public Texture2D GetTexture(string zSpriteName)
        {
            Texture2D myTime = null;

            if (m_atlasTextures.ContainsKey(zSpriteName))
            {
                myTime = m_atlasTextures[zSpriteName];
            }

            return myTime;
        }

        public void AssignTexture(Renderer targetRenderer, string zSpriteName)
        {
            SetTexture(targetRenderer, zSpriteName);
        }

        public void SetTexture(Renderer targetRenderer, string zSpriteName)
        {
            if (!m_atlasReferences.Contains(targetRenderer))
            {
                m_atlasReferences.Add(targetRenderer);
            }


            Texture2D myTime = GetTexture(zSpriteName);

            // material gives the renderer its own material instance, so other renderers sharing
            // the original material are not changed.
            targetRenderer.material.mainTexture = myTime;

            if (!m_assets.Contains(targetRenderer.material.mainTexture))
            {
                m_assets.Add(targetRenderer.material.mainTexture);
            }
            
        }

        public void RemoveTexture(Renderer targetRenderer)
        {
            DeleteTexture(targetRenderer);
        }


        public void DeleteTexture(Renderer targetRenderer)
        {
            // Only renderers recorded by SetTexture are cleared; the texture itself stays in
            // m_assets until CleanUp.
            if (m_atlasReferences.Contains(targetRenderer))
            {
                m_atlasReferences.Remove(targetRenderer);
                targetRenderer.material.mainTexture = null;
            }
        }

        public void CleanUp()
        {
            for (int i = 0; i < m_atlasReferences.Count; i++)
            {
                Renderer currRend = m_atlasReferences[i];
                currRend.material.mainTexture = null;
            }



            m_atlasReferences.Clear();
            m_texturesList.Clear();
            m_atlasTextures.Clear();
            // Recorded textures are unloaded only after every renderer has let go of them;
            // afterwards GetTexture returns null for every name.
            for (int i = 0; i < m_assets.Count; i++)
            {
                Resources.UnloadAsset(m_assets[i]);
                m_assets[i] = null;
            }
            m_assets.Clear();

        }

        public void DestroyAtlas()
        {
            GameObject AtlasObject = gameObject;

            CleanUp();

            Destroy(AtlasObject);
        }
    }
}
