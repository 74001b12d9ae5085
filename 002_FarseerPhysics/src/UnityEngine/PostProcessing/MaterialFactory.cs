/*
 * Caches one material per shader name, creating it on first request, and destroys every cached
 * material on Dispose.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.PostProcessing
{
    public sealed class MaterialFactory : IDisposable
    {
        Dictionary<string, Material> m_Materials;

        public MaterialFactory()
        {
            m_Materials = new Dictionary<string, Material>();
        }

        /// <summary>
        /// A missing shader throws ArgumentException and caches nothing; the material name keeps
        /// only the text after the last slash, so "Hidden/Post FX/Bloom" gives "PostFX - Bloom",
        /// and a name without a slash is used whole.
        /// </summary>
        public Material Get(string shaderName)
        {
            Material material;

            if (!m_Materials.TryGetValue(shaderName, out material))
            {
                var shader = Shader.Find(shaderName);

                if (shader == null)
                    throw new ArgumentException(string.Format("Shader not found ({0})", shaderName));

                material = new Material(shader)
                {
                    name = string.Format("PostFX - {0}", shaderName.Substring(shaderName.LastIndexOf("/") + 1)), hideFlags = HideFlags.DontSave
                };
                m_Materials.Add(shaderName, material);
            }

            return material;
        }

        /// <summary>
        /// Clears the cache after destroying the materials, so a later Get builds fresh ones.
        /// </summary>
        public void Dispose()
        {
            foreach (var material in m_Materials.Values)
                GraphicsUtils.Destroy(material);
            m_Materials.Clear();
        }
    }
}
