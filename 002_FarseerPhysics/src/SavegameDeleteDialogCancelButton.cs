/*
 * Button that fetches the delete dialog during initialization and, when clicked, cancels it, which
 * only moves the dialog's layer to its cancel state without deleting anything.
 */
using System.Collections;
using TordeRel;

//==========================================================================================
public class SavegameDeleteDialogCancelButton : CSButton {

	//--------------------------------------------------------------------------------------
	protected override IEnumerable AwakeEx () {
		yield return WaitAll(
			base.AwakeEx(),
			GetService( ref savegameDeleteDialog, forceFetch: true )
			);
	}

	//--------------------------------------------------------------------------------------
	override protected void OnClicked () {

		savegameDeleteDialog.Cancel();
	}

	//--------------------------------------------------------------------------------------
	private SavegameDeleteDialog	savegameDeleteDialog;

}
