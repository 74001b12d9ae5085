/*
 * On click, tells the level state manager to enter build mode.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using TordeRel;

public class BuildButton : CSButton
{
	protected override void OnClicked()
	{
		LevelStateManager.instance.BuildMode(true);
	}
}
