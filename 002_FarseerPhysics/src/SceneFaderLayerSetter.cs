/*
 * Mirrors SceneFader's fading state into the LayerManager under the "SceneFader" key. It sets
 * "Fading" while a scene fade-out runs and an empty value otherwise.
 */
using UnityEngine;
using System.Collections.Generic;
using TordeRel;
using System.Collections;

public class SceneFaderLayerSetter: InitializationBehaviour
{
    private SceneFader sceneFader;

    private LayerManager layerManager;

    protected override IEnumerable AwakeEx()
    {
        yield return InitializationBehaviour.WaitAll(
            base.AwakeEx(),
            this.GetService<SceneFader>(out sceneFader),
            this.GetService<LayerManager>(out layerManager)
        );
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();
        // Ignores changes from other services. SceneFader raises a change when a fade-out starts
        // or ends and when the overlay is cleared.
        if (HasChanged(sceneFader))
        {
            if (sceneFader.fading)
            {
                layerManager.Set("SceneFader", "Fading", false);
            }
            else
            {
                layerManager.Set("SceneFader", string.Empty, false);
            }
        }
    }
}
