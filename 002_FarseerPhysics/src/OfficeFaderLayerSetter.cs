/*
 * Mirrors OfficeFader's fading state into the LayerManager under the "OfficeFader" key. It sets
 * "Fading" while any fade is active and an empty value otherwise.
 */
using UnityEngine;
using System.Collections.Generic;
using TordeRel;
using System.Collections;

public class OfficeFaderLayerSetter: InitializationBehaviour
{
    private OfficeFader sceneFader;

    private LayerManager layerManager;

    protected override IEnumerable AwakeEx()
    {
        yield return InitializationBehaviour.WaitAll(
            base.AwakeEx(),
            this.GetService<OfficeFader>(out sceneFader),
            this.GetService<LayerManager>(out layerManager)
        );
    }

    protected override void OnServiceChanged()
    {
        base.OnServiceChanged();
        // Acts only when the fader is the changed service. OfficeFader calls SetChanged at each
        // fade start and end.
        if (HasChanged(sceneFader))
        {
            if (sceneFader.fading)
            {
                layerManager.Set("OfficeFader", "Fading", false);
            }
            else
            {
                layerManager.Set("OfficeFader", string.Empty, false);
            }
        }
    }
}
