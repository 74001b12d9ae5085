/*
 * Button that fetches the delete dialog during initialization and, when clicked, confirms it, so
 * the subclass deletes the savegame and the dialog's layer moves to its after-delete state.
 */
using System.Collections;
using TordeRel;

//==========================================================================================
public class SavegameDeleteDialogDeleteButton : CSButton {

	//--------------------------------------------------------------------------------------
	protected override IEnumerable AwakeEx () {
		yield return WaitAll(
			base.AwakeEx(),
			GetService( ref savegameDeleteDialog, forceFetch: true )
			);
	}

	//--------------------------------------------------------------------------------------
	override protected void OnClicked () {

		savegameDeleteDialog.Delete();
	}

	//--------------------------------------------------------------------------------------
	private SavegameDeleteDialog	savegameDeleteDialog;

}
