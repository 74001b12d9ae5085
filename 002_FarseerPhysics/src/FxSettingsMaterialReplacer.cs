/*
 * Swaps a renderer's shared material to match the selected post-processing preset. AwakeEx waits
 * for base initialization and PostFXOptionsManager and defaults rend to this object's renderer.
 * OnServiceChanged assigns the material of the first mapping whose preset equals the selected
 * preset's name, or fallback when none match.
 */
using System.Collections;
using System.Collections.Generic;
using TordeRel;
using UnityEngine;
using System;

public class FxSettingsMaterialReplacer : InitializationBehaviour
{
    [Serializable]
    public struct MaterialMapping
    {
        public string preset;
        public Material material;
    }

    PostFXOptionsManager postFxManager;

    public Renderer rend;
    public Material fallback;
    /// <summary>
    /// These default entries carry null materials, so a matching preset sets the renderer's
    /// material to null rather than fallback.
    /// </summary>
    public List<MaterialMapping> mapping = new List<MaterialMapping>()
    {
       new MaterialMapping { preset = "Low", material = null },
       new MaterialMapping { preset = "Medium", material = null },
       new MaterialMapping { preset = "High", material = null },
    };

    protected override IEnumerable AwakeEx()
    {
        yield return WaitAll(
            base.AwakeEx(),
            GetService(ref postFxManager)
            );
        if(rend == null)
        {
            rend = GetComponent<Renderer>();
        }
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();
        for (int i = 0; i < mapping.Count; i++)
        {
            MaterialMapping entry = this.mapping[i];
            if (entry.preset == this.postFxManager.selectedPreset.presetName)
            {
                this.rend.sharedMaterial = entry.material;
                return;
            }
        }
        this.rend.sharedMaterial = this.fallback;
    }

}
