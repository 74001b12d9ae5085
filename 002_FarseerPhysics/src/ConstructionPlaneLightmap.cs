#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using TordeRel;
using System.Collections;

[ExecuteInEditMode]
public class ConstructionPlaneLightmap : InitializationBehaviour
{
    [System.Serializable]
    public class Lightmap
    {
        public Texture2D texture;
        public Vector2 offset;
        public Vector2 scale;
    }

    public IBinding<LevelTargetInfo> selectedLevelBinding;

    public List<Lightmap> lightmaps = new List<Lightmap>();

    protected override IEnumerable AwakeEx()
    {
        return WaitAll(base.AwakeEx(), GetService(ref selectedLevelBinding));
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();

        if (!selectedLevelBinding.IsBound)
            return;

        string lightmapName = GetLightmapName(selectedLevelBinding.Data.name);
        SetLightmap(lightmapName);
    }

    void SetLightmap(string lightmapName)
    {
        if (!HasLightmap(lightmapName))
        {
            SetLightmap((Lightmap)null);
            return;
        }

        Lightmap lightmap = GetOrCreateLightmapForLevel(lightmapName);
        SetLightmap(lightmap);
    }

    public void SetLightmap(Lightmap lightmap)
    {
        var renderer = this.GetComponent<Renderer>();
        var mat = renderer.sharedMaterial;
        if (lightmap == null)
        {
            mat.SetTexture("_ShadowMap", null);
            mat.SetVector("_ShadowMapOffset", Vector4.zero);
            mat.SetVector("_ShadowMapScale", Vector4.one);
        }
        else
        {
            mat.SetTexture("_ShadowMap", lightmap.texture);
            mat.SetVector("_ShadowMapOffset", new Vector4(lightmap.offset.x, lightmap.offset.y, 0, 0));
            mat.SetVector("_ShadowMapScale", new Vector4(lightmap.scale.x, lightmap.scale.y, 1, 1));
        }
    }

    public bool HasLightmap(string lightmapName)
    {
        return lightmaps.Any(l => l.texture != null && l.texture.name == lightmapName);
    }

    public Lightmap GetOrCreateLightmapForLevel(string lightmapName)
    {
        // remove null
        for (int i = lightmaps.Count - 1; i >= 0; i--)
        {
            Lightmap lm = lightmaps[i];
            if (lm.texture == null)
                lightmaps.RemoveAt(i);
        }

        Lightmap result = lightmaps.FirstOrDefault(l => l.texture.name == lightmapName);
        if (result == null)
        {
            result = new Lightmap
            {
                scale = new Vector2(-1, 1),
                offset = new Vector2(100, 0)
            };
            this.lightmaps.Add(result);
        }
        return result;
    }

    public static string GetLightmapName(string levelName)
    {
        return levelName.Replace('/', '_');
    }
}
