/*
 * Button that fetches the rename dialog during initialization and on click calls its Rename. That
 * renames the savegame with the current name and then moves the dialog's layer to its after-rename
 * state.
 */
using System.Collections;
using TordeRel;

//==========================================================================================
public class SavegameRenameDialogRenameButton : CSButton {

	//--------------------------------------------------------------------------------------
	protected override IEnumerable AwakeEx () {
		yield return WaitAll(
			base.AwakeEx(),
			GetService( ref savegameRenameDialog, forceFetch: true )
			);
	}

	//--------------------------------------------------------------------------------------
	override protected void OnClicked () {

		savegameRenameDialog.Rename();
	}

	//--------------------------------------------------------------------------------------
	private SavegameRenameDialog	savegameRenameDialog;

}
