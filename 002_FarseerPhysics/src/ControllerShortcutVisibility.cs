/*
 * Shows a controller shortcut hint only while the last input came from a controller. Optionally,
 * it also requires the nearest Selectable in the parents to be interactable.
 */
using System.Collections;
using TordeRel;
using UnityEngine.UI;

public class ControllerShortcutVisibility : Visibility {

	private PointerTypeManager pointerType;
	private Selectable selectable;
	/// <summary>
	/// Interactable state from the previous checked frame, used to detect changes.
	/// </summary>
	private bool wasInteractable;
	public bool checkInteractability = true; 

	protected override IEnumerable AwakeEx () {
		yield return InitializationBehaviour.WaitAll (
			base.AwakeEx (),
			GetService(ref pointerType)
			);

		// If no Selectable is found, the interactability check is turned off for good.
		if(checkInteractability)
			selectable = GetComponentInParent<Selectable>();

		if(selectable == null)
			checkInteractability = false;
	}

	void Update()
	{
		// The check only runs in controller mode, so the stored state can go stale while other
		// input types are active.
		if(!checkInteractability || pointerType == null || selectable == null || pointerType.lastPointerType != PointerTypeManager.PointerType.CONTROLLER)
			return;	
		// Visibility is re-evaluated only on a change, not every frame.
		if(selectable.interactable != wasInteractable)
			OnServiceChanged();
		wasInteractable = selectable.interactable;
	}

	protected override void OnServiceChanged ()
	{
		base.OnServiceChanged ();
		// The checked and unchecked branches differ only by the interactable requirement.
		if(checkInteractability)
			SetVisible(selectable != null && selectable.interactable && pointerType.lastPointerType == PointerTypeManager.PointerType.CONTROLLER);
		else
			SetVisible(pointerType.lastPointerType == PointerTypeManager.PointerType.CONTROLLER);
	}
	
}
