/*
 * Base for save dialogs. It keeps an editable Name prefilled with a localized default, passes that
 * name to the subclass to create the savegame, and then switches a configured layer. The default
 * is set once after initialization and is reset whenever the localizer or the layer's visibility
 * changes while the layer is visible or its visibility is unknown. Save and Cancel choose between
 * two inspector-set layer states.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TordeRel;
using UnityEngine;

public abstract class SavegameSaveDialog : InitializationBehaviour {

	//--------------------------------------------------------------------------------------
	private LayerManager	layerManager;

	//--------------------------------------------------------------------------------------
	protected Localizer		localizer;

	//--------------------------------------------------------------------------------------
	[SerializeField]
	private string			layer;

	//--------------------------------------------------------------------------------------
	[SerializeField]
	public string			stateAfterSave;

	//--------------------------------------------------------------------------------------
	[SerializeField]
	public string			stateAfterCancel;

	//--------------------------------------------------------------------------------------
	[NonSerialized]
	public Name				name				= new Name();

	//--------------------------------------------------------------------------------------
	private LayerVisibility	layerVisibility;


	//--------------------------------------------------------------------------------------
	protected abstract void	CreateNewSavegame	(string name);

	//--------------------------------------------------------------------------------------
	public abstract string	GetHeader			();

	//--------------------------------------------------------------------------------------
	public abstract string	GetNameLocalizationKey	();

	//--------------------------------------------------------------------------------------
	protected override IEnumerable AwakeEx () {
		yield return WaitAll(
			base.AwakeEx(),
			GetService(ref layerVisibility, forceFetch: true),
			GetService(ref layerManager, forceFetch: true),
			GetService(ref localizer, forceFetch: true)
			);

		// This runs after WaitAll, so the localizer is available when the default name is built.
		CreateName();
	}

	//--------------------------------------------------------------------------------------
	private void CreateName () {

		// The subclass's key, for example the bridge dialog's file prefix key, is translated by
		// the localizer and replaces whatever was typed.
		name.name = localizer.Text( GetNameLocalizationKey() );
	}

	//--------------------------------------------------------------------------------------
	protected override void OnServiceChanged () {
		base.OnServiceChanged();

		if ( HasChanged(layerVisibility, localizer) ) {
			// A null IsVisible counts as visible, so the name is reset unless the layer is known
			// to be hidden. Each time the layer becomes visible again, the earlier text is
			// discarded.
			if ( !layerVisibility.IsVisible.HasValue || layerVisibility.IsVisible.Value ) {

				CreateName();
				// Reports this service as changed so that dependents reading name can pick up the
				// new default.
				SetChanged();
			}
		}
	}

	//--------------------------------------------------------------------------------------
	public void Save () {

		CreateNewSavegame( name.name );

		layerManager.Set( layer, stateAfterSave );
	}

	//--------------------------------------------------------------------------------------
	public void Cancel () {

		layerManager.Set( layer, stateAfterCancel );
	}
}
