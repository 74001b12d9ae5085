/*
 * Displays the header of the rename dialog it is given, so each subclass chooses the wording.
 */
using TordeRel;
using UnityEngine;

public class SavegameRenameDialogHeaderText : UIText<SavegameRenameDialog> {

	//--------------------------------------------------------------------------------------
	protected override string GetText (SavegameRenameDialog renameDialog) {

		return renameDialog.GetHeader();
	}
}
