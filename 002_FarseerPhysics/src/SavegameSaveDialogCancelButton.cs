/*
 * Button that fetches the save dialog during initialization and on click calls its Cancel. That
 * moves the dialog's layer to its cancel state without creating a savegame.
 */
using System.Collections;
using TordeRel;

//==========================================================================================
public class SavegameSaveDialogCancelButton : CSButton {

	//--------------------------------------------------------------------------------------
	override protected void OnClicked () {

		saveBrowserEntryDialog.Cancel();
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
