/*
 * Exposes the rename dialog's Name object as a binding. Input fields bound to it then read and
 * write the same instance that the dialog passes to RenameSavegame when Rename is clicked.
 */
using System.Collections;
using TordeRel;
using UnityEngine;

//==========================================================================================
public class SavegameRenameDialogNameBinding : Binding<Name> {

	//--------------------------------------------------------------------------------------
	protected override IEnumerable AwakeEx () {
		yield return WaitAll(
			base.AwakeEx(),
			GetService(ref savegameRenameDialog, forceFetch: true)
			);
	}

	//--------------------------------------------------------------------------------------
	protected override Name	GetData () {
		return savegameRenameDialog.name;
	}


	//--------------------------------------------------------------------------------------
	private SavegameRenameDialog savegameRenameDialog;

}
