/*
 * Base for rename dialogs. It holds the editable Name that bindings and input fields read and
 * write, and on Rename passes that name to the subclass before switching a configured layer to its
 * after-rename state. Cancel only switches the layer to its cancel state. The layer manager and
 * localizer are fetched during initialization, and the localizer is shared with subclasses for
 * their header text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TordeRel;
using UnityEngine;

public abstract class SavegameRenameDialog : InitializationBehaviour {

	//--------------------------------------------------------------------------------------
	private LayerManager	layerManager;

	//--------------------------------------------------------------------------------------
	protected Localizer		localizer;

	//--------------------------------------------------------------------------------------
	[SerializeField]
	private string			layer;

	//--------------------------------------------------------------------------------------
	[SerializeField]
	private string			stateAfterRename;

	//--------------------------------------------------------------------------------------
	[SerializeField]
	private string			stateAfterCancel;

	//--------------------------------------------------------------------------------------
	[NonSerialized]
	public Name				name					= new Name();


	//--------------------------------------------------------------------------------------
	protected abstract void	RenameSavegame		(string name);

	//--------------------------------------------------------------------------------------
	public abstract string	GetHeader			();

	//--------------------------------------------------------------------------------------
	protected override IEnumerable AwakeEx () {
		yield return WaitAll(
			base.AwakeEx(),
			GetService(ref layerManager, forceFetch: true),
			GetService(ref localizer, forceFetch: true)
			);
	}

	//--------------------------------------------------------------------------------------
	public void Rename () {

		// The current Name is passed on unchanged, even if it is empty.
		RenameSavegame( name.name );

		layerManager.Set( layer, stateAfterRename );
	}

	//--------------------------------------------------------------------------------------
	public void Cancel () {

		layerManager.Set( layer, stateAfterCancel );
	}
}
