/*
 * Converts a physical drag distance in centimetres into the EventSystem's pixel drag threshold,
 * rounding up. At 63 dots per cm, 0.03 cm gives 1.89, so the threshold is 2 pixels.
 */
using System.Collections;
using TordeRel;
using UnityEngine;
using UnityEngine.EventSystems;

public class EventSystemPixelDragThresholdSetter : InitializationBehaviour
{
	[SerializeField]
	private float thresholdInCentimeters = 0.03f;

	protected override IEnumerable AwakeEx()
	{
		EventSystem eventSystem = null;
		yield return WaitAll(base.AwakeEx(), GetService(ref eventSystem));
		eventSystem.pixelDragThreshold = Mathf.CeilToInt(thresholdInCentimeters * ScreenDimension.GetDotsPerCentimeter());
	}
}
