/*
 * Plays the dispense sound, then keeps the launcher coroutine alive, checking once per frame,
 * until prefabInstance becomes null.
 */
using System.Collections;
using UnityEngine;

public class WeightedCubeDispenser : AObjectLauncher
{
	protected override IEnumerator LauncherExt (GameObject instance)
	{
		AudioController.Play ("CubeDispense", transform);

		while (prefabInstance != null)
			yield return null;
	}
}
