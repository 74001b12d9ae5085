/*
 * Supplies the bridge-specific delete step for the generic delete dialog. After the base setup it
 * fetches the bound bridge savegame and the selected level target. On confirmation it asks that
 * target to delete the bridge stored under the savegame's name.
 */
using System.Collections;
using System.Collections.Generic;
using TordeRel;
using UnityEngine;

public class BridgeSavegameDeleteDialog : SavegameDeleteDialog {

	//--------------------------------------------------------------------------------------
	[Injected]
	private IBinding<SerializedBridgeSavegame>	bridgeSavegameBinding;

	//--------------------------------------------------------------------------------------
	private IBinding<LevelTargetInfo>			selectedTargetInfo;


	//--------------------------------------------------------------------------------------
	protected override IEnumerable AwakeEx () {
		yield return WaitAll(
			base.AwakeEx(),
			GetService(ref bridgeSavegameBinding, forceFetch: true),
			GetService(ref selectedTargetInfo, forceFetch: true)
			);
	}

	//--------------------------------------------------------------------------------------
	protected override void DeleteSavegame () {
		// Deletion goes by name only, so the name bound when the button is clicked decides which
		// bridge entry is removed.
		selectedTargetInfo.Data.DeleteBridge( bridgeSavegameBinding.Data.name );
	}

}
