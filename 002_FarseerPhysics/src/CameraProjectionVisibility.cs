/*
 * Shows or hides the object according to the camera projection, re-evaluated whenever a service
 * changes.
 */
using System.Collections;
using TordeRel;
using UnityEngine;

public class CameraProjectionVisibility : Visibility
{
	public bool visibleOnOrtho;

	private CameraProjection camProjection;

	protected override IEnumerable AwakeEx()
	{
		yield return InitializationBehaviour.WaitAll(base.AwakeEx(), GetService(out camProjection));
	}

	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();
		// Reads as visibleOnOrtho XOR (perspectiveAmount > 0): with visibleOnOrtho true, amount 0
		// shows and 0.5 hides.
		SetVisible(visibleOnOrtho ^ camProjection.perspectiveAmount > 0f);
	}
}
