/*
 * Specializes the rename dialog for bridge savegames. It fetches the bound savegame and the
 * selected level, and copies the savegame's current name into the dialog's editable name whenever
 * that binding changes. On rename it writes the new name back and saves the bridge data under it.
 */
using System.Collections;
using System.Collections.Generic;
using TordeRel;
using UnityEngine;

public class BridgeSavegameRenameDialog : SavegameRenameDialog {

	//--------------------------------------------------------------------------------------
	[Injected]
	private IBinding<SerializedBridgeSavegame>	bridgeSavegame;

	//--------------------------------------------------------------------------------------
	private IBinding<LevelTargetInfo>			selectedLevel;


	//--------------------------------------------------------------------------------------
	protected override IEnumerable AwakeEx () {
		yield return WaitAll(
			base.AwakeEx(),
			GetService(ref bridgeSavegame, forceFetch: true),
			GetService(ref selectedLevel, forceFetch: true)
			);
	}

	//--------------------------------------------------------------------------------------
	protected override void	OnServiceChanged () {
		base.OnServiceChanged();

		// Only a change of the savegame binding itself refills the editable name, so other service
		// updates leave the typed text alone.
		if (HasChanged(bridgeSavegame)) {
			name.name = bridgeSavegame.Data.name;
		}
	}

	//--------------------------------------------------------------------------------------
	protected override void RenameSavegame (string name) {

		// The bound savegame's name is updated first; its data is then stored on the selected
		// level under the new name.
		bridgeSavegame.Data.name = name;

		selectedLevel.Data.SaveBridge(bridgeSavegame.Data.data, name);
	}

	//--------------------------------------------------------------------------------------
	public override string GetHeader () {

		return localizer.Text("LC_FileRename_Rename");
	}
}
