/*
 * Waits for the layer manager and ingame input action services, then subscribes so that each
 * build-limit-exceeded event applies the BuildLimitMessage layer state through the layer manager;
 * the handler is unsubscribed again on destroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TordeRel;

public class BuildLimitMessageLayerSetter : InitializationBehaviour
{
    LayerManager layerManager;
    IngameInputActions inputActions;

    /// <summary>
    /// Layer group and name passed to layerManager.Set each time the limit is exceeded.
    /// </summary>
    public LayerState layerState = new LayerState("Windows", "BuildLimitMessage");

    protected override IEnumerable AwakeEx()
    {
		yield return WaitAll(base.AwakeEx(),
		                     GetService(ref layerManager),
		                     GetService(ref inputActions));

        inputActions.OnBuildLimitExceeded += InputActions_OnBuildLimitExceeded;
    }

    protected override void OnDestroyEx()
    {
        base.OnDestroyEx();

        inputActions.OnBuildLimitExceeded -= InputActions_OnBuildLimitExceeded;
    }

    void InputActions_OnBuildLimitExceeded()
    {
        layerManager.Set(layerState, false);
    }
}
