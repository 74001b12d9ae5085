/*
 * On each service change, walks every configured animator and sets the integer parameter of each
 * entry whose layer state is currently set in the LayerManager.
 */
using System.Collections;
using TordeRel;
using System.Collections.Generic;
using UnityEngine;
using System;

public class LayerStateAnimatorIntSetter : InitializationBehaviour
{
	[Serializable]
	public struct LayerStateAnimatorConfigEntry
	{
		public LayerState layerState;
		public string key;
		public int value;
	}

	[Serializable]
	public struct LayerStateAnimatorConfig
	{
		public Animator animator;
		public List<LayerStateAnimatorConfigEntry> configs;
	}

	public List<LayerStateAnimatorConfig> animatorConfigs = new List<LayerStateAnimatorConfig>();

	private LayerManager layerManager;
	
	protected override IEnumerable AwakeEx()
	{
		yield return WaitAll(base.AwakeEx(), GetService(ref layerManager));
	}
	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();

		for (var i = 0; i < animatorConfigs.Count; i++)
		{
			var animatorConfig = animatorConfigs[i];
			for (var i2 = 0; i2 < animatorConfig.configs.Count; i2++)
			{
				var config = animatorConfig.configs[i2];
				// Entries whose state is not set leave the parameter untouched; if several
				// matching entries share a key, the last one in the list wins.
				if (layerManager.IsSet(config.layerState.layer, config.layerState.state))
				{
					animatorConfig.animator.SetInteger(config.key, config.value);
				}
			}
		}

	}
}
