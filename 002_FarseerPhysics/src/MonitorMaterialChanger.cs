/*
 * Swaps a screen renderer's material in response to background scene events. During awake it polls
 * each frame until the BackgroundSceneAnimationController singleton exists, then subscribes to its
 * AniSceneLoaded event; on destroy it unsubscribes only if that singleton still exists. Each
 * loaded ani-scene id selects a configured start material or the default, and animator events can
 * switch to a named material at any time.
 */
using TordeRel;
using System.Collections;
using UnityEngine;

public class MonitorMaterialChanger : InitializationBehaviour
{
	public Renderer screenRenderer;
	public Material defaultMaterial;

	public AniSceneMaterialConfiguration[] aniSceneConfigurations;
	public MonitorMaterial[] monitorMaterials;

	#region Init methods
	protected override IEnumerable AwakeEx()
	{
		yield return WaitAll(base.AwakeEx());
		// Subscribing before the singleton exists would fail, so the coroutine yields one frame at
		// a time until it does.
		while (!SingletonInitializationBehaviour<BackgroundSceneAnimationController>.DoesSingletonInstanceExist())
		{
			yield return null;
		}
		SingletonInitializationBehaviour<BackgroundSceneAnimationController>.instance.AniSceneLoaded += OnAniSceneLoaded;
	}

	protected override void OnDestroyEx()
	{
		base.OnDestroyEx();
		if (SingletonInitializationBehaviour<BackgroundSceneAnimationController>.DoesSingletonInstanceExist())
		{
			SingletonInitializationBehaviour<BackgroundSceneAnimationController>.instance.AniSceneLoaded -= OnAniSceneLoaded;
		}
	}

	#endregion

	#region Animator Event-Receivers

	public void ChangeMonitorMaterial(string materialName)
	{
		// There is no break, so with duplicate names the last match wins; an unknown name leaves
		// the current material unchanged.
		for (int i = 0; i < monitorMaterials.Length; i++)
		{
			if (monitorMaterials[i].name == materialName)
			{
				screenRenderer.material = monitorMaterials[i].material;
			}
		}
	}

	private void OnAniSceneLoaded(int id)
	{
		// Tracks whether any configuration matched, so the default applies only to ids with no
		// entry, and with duplicate ids the last entry wins.
		bool special = false;
		for (int i = 0; i < aniSceneConfigurations.Length; i++)
		{
			if (aniSceneConfigurations[i].aniScene == id)
			{
				screenRenderer.material = aniSceneConfigurations[i].startMaterial;
				special = true;
			}
		}
		if (!special)
		{
			screenRenderer.material = defaultMaterial;
		}
	}
	#endregion
}
