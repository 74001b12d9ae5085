/*
 * Clears the bridge on click through the BridgeController service, which awake waits for together
 * with the base initialization.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using TordeRel;

public class ClearConstructionButton : CSButton
{
	BridgeController _bridgeController;

	protected override IEnumerable AwakeEx()
	{
		yield return WaitAll(base.AwakeEx(), GetService(ref _bridgeController));
	}

	protected override void OnClicked()
	{
		_bridgeController.ClearBridge();
	}
}
