/*
 * Narrows a TargetInfo source to LevelTargetInfo, giving null when the target is another kind.
 */
using UnityEngine;

using TordeRel;

public class SelectedLevelBinding : BindingToBinding<TargetInfo, LevelTargetInfo>
{
	protected override LevelTargetInfo GetData(TargetInfo source)
	{
		return source as LevelTargetInfo;
	}
}
