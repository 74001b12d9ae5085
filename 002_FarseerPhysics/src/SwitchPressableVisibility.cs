/*
 * Shows or hides its object according to whether the Switch service reports itself pressable,
 * first once base setup and the service lookup both finish, then whenever the service changes.
 */
using TordeRel;
using System.Collections;
using UnityEngine;

public class SwitchPressableVisibility : Visibility
{
	private Switch hierachySwitch;

	protected override IEnumerable AwakeEx()
	{
		yield return InitializationBehaviour.WaitAll(base.AwakeEx(), GetService(ref hierachySwitch));
		SetVisible(hierachySwitch.IsSwitchPressable());
	}

	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();
		if (HasChanged(hierachySwitch))
		{
			SetVisible(hierachySwitch.IsSwitchPressable());
		}
	}
}
