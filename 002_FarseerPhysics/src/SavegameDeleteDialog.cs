/*
 * Base for delete-confirmation dialogs. Subclasses supply the actual deletion, while this class
 * switches a configured layer to one of two inspector-set states depending on whether the user
 * confirmed or cancelled. The layer manager is fetched during initialization and must be ready
 * before Delete or Cancel is called.
 */
using System.Collections;
using System.Collections.Generic;
using TordeRel;
using UnityEngine;

public abstract class SavegameDeleteDialog : InitializationBehaviour {

	//--------------------------------------------------------------------------------------
	private LayerManager	layerManager;


	//--------------------------------------------------------------------------------------
	[SerializeField]
	private string			layer;

	//--------------------------------------------------------------------------------------
	[SerializeField]
	private string			stateAfterDelete;

	//--------------------------------------------------------------------------------------
	[SerializeField]
	private string			stateAfterCancel;


	//--------------------------------------------------------------------------------------
	protected abstract void	DeleteSavegame	();

	//--------------------------------------------------------------------------------------
	protected override IEnumerable AwakeEx () {
		yield return WaitAll(
			base.AwakeEx(),
			GetService(ref layerManager, forceFetch: true)
			);
	}

	//--------------------------------------------------------------------------------------
	public void	Delete	() {
		// Deletion runs before the layer switch, so if it throws the dialog stays in its current
		// state.
		DeleteSavegame();

		layerManager.Set( layer, stateAfterDelete );
	}

	//--------------------------------------------------------------------------------------
	public void	Cancel	() {
		layerManager.Set( layer, stateAfterCancel );
	}

}
