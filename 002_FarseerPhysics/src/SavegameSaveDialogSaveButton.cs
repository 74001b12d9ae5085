/*
 * Button that fetches the save dialog during initialization and on click calls its Save. That
 * creates the savegame under the current name and then moves the dialog's layer to its after-save
 * state.
 */
using System.Collections;
using TordeRel;

//==========================================================================================
public class SavegameSaveDialogSaveButton : CSButton {

	//--------------------------------------------------------------------------------------
	override protected void OnClicked () {

		saveBrowserEntryDialog.Save();
	}

	//--------------------------------------------------------------------------------------
	protected override IEnumerable AwakeEx () {
		yield return WaitAll(
			base.AwakeEx(),
			GetService( ref saveBrowserEntryDialog, forceFetch: true )
			);
	}

	//--------------------------------------------------------------------------------------
	private SavegameSaveDialog saveBrowserEntryDialog;

}
