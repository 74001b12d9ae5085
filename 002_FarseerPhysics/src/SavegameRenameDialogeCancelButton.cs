/*
 * Button that fetches the rename dialog during initialization and on click calls its Cancel. That
 * only moves the dialog's layer to its cancel state and leaves the savegame and its name
 * untouched.
 */
using System.Collections;
using TordeRel;

//==========================================================================================
public class SavegameRenameDialogeCancelButton : CSButton {

	//--------------------------------------------------------------------------------------
	protected override IEnumerable AwakeEx () {
		yield return WaitAll(
			base.AwakeEx(),
			GetService( ref savegameRenameDialog, forceFetch: true )
			);
	}

	//--------------------------------------------------------------------------------------
	override protected void OnClicked () {

		savegameRenameDialog.Cancel();
	}

	//--------------------------------------------------------------------------------------
	private SavegameRenameDialog	savegameRenameDialog;

}
