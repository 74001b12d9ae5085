/*
 * Supplies the TargetManager's currently selected target as this binding's data, and marks the
 * binding changed when the manager service itself changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TordeRel;

public class SelectedTargetBinding : Binding<TargetInfo>
{
	TargetManager manager;

	protected override System.Collections.IEnumerable AwakeEx()
	{
		yield return InitializationBehaviour.WaitAll(
			base.AwakeEx(),
			GetService(ref manager)
		);
	}

	protected override TargetInfo GetData()
	{
		return manager.SelectedTarget;
	}

	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();

		// Other service changes go only to the base handling; only a changed manager marks this
		// binding changed.
		if(HasChanged(manager))
		{
			SetChanged();
		}
	}
}
