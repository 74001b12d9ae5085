/*
 * Provides the sign entries of the selected level, looked up by level name from the portal signs
 * service. The result is cached until the selected level changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TordeRel;

public class PortalLevelSigns : InitializationBehaviour {

	IBinding<LevelTargetInfo> selectedLevelBinding;
	PortalSigns portalSigns;

	PortalSigns.LevelSign[] _levelSigns;

	public PortalSigns.LevelSign[] levelSigns {
		get {
			// The cache is loaded on first use; loading reads the selected level's name, so a
			// level must be selected at that point.
			if (_levelSigns == null) {
				_levelSigns = portalSigns.GetLevelSigns (selectedLevelBinding.Data.name);
			}
			return _levelSigns;
		}
	}

	/// <summary>
	/// null when no level is selected or the level has no sign of that id.
	/// </summary>
	public PortalSigns.LevelSign GetSign(int id) {
		// Data is checked first because the lazy getter reads the selected level.
		if (selectedLevelBinding.Data != null && id < levelSigns.Length) {
			return levelSigns[id];
		}
		return null;
	}

	protected override IEnumerable AwakeEx()
	{
		yield return WaitAll(base.AwakeEx(), GetService(ref selectedLevelBinding), GetService(ref portalSigns));       
	}

	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();

		if (HasChanged (selectedLevelBinding)) {
			// Refreshes the cache only when the binding has changed. With no level selected, the
			// cache is cleared, and the getter reloads it later.
			_levelSigns = selectedLevelBinding.Data != null ? portalSigns.GetLevelSigns (selectedLevelBinding.Data.name) : null;
		}
	}
}
