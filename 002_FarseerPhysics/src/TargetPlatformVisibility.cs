/*
 * Once awake finishes, calls SetVisible with whether the running platform, as PlatformHelper maps
 * it, is in visibleOn. It is not re-checked later.
 */
using System.Collections;
using System.Collections.Generic;
using TordeRel;
using UnityEngine;

public class TargetPlatformVisibility : Visibility 
{
	public List<PlatformHelper.Platform> visibleOn = new List<PlatformHelper.Platform>();

	protected override IEnumerable AwakeEx()
	{
		yield return base.AwakeEx();
		
		SetVisible(visibleOn.Contains(PlatformHelper.GetPlatform(Application.platform)));
	}
}
