/*
 * Exposes the save dialog's Name object as a binding. Input fields bound to it then edit the same
 * instance that Save passes to CreateNewSavegame, including the localized default set by the
 * dialog.
 */
using System.Collections;
using TordeRel;
using UnityEngine;

//==========================================================================================
public class SavegameSaveDialogNameBinding : Binding<Name> {

	//--------------------------------------------------------------------------------------
	protected override IEnumerable AwakeEx () {
		yield return WaitAll(
			base.AwakeEx(),
			GetService(ref savegameSaveDialog, forceFetch: true)
			);
	}

	//--------------------------------------------------------------------------------------
	protected override Name GetData () {
		return savegameSaveDialog.name;
	}


	//--------------------------------------------------------------------------------------
	private SavegameSaveDialog savegameSaveDialog;

}
