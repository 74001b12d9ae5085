/*
 * Displays the header of the save dialog it is given, so each subclass chooses the wording.
 */
using TordeRel;
using UnityEngine;

public class SavegameSaveDialogHeaderText : UIText<SavegameSaveDialog> {

	//--------------------------------------------------------------------------------------
	protected override string	GetText			(SavegameSaveDialog saveDialog) {

		return saveDialog.GetHeader();
	}
}
