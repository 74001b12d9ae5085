/*
 * Base for helpers that ease a CSScrollRect toward the item a controller selected, and that stop
 * the easing once the user drags or scrolls manually.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TordeRel;

public abstract class ControllerMoveScrollRect : InitializationBehaviour {

	/// <summary>
	/// Fraction of the remaining distance covered per second of unscaled time.
	/// </summary>
	protected const float Speed = 4f;

	protected float desiredPos;
	protected float curPos;
	
	/// <summary>
	/// Subclasses move the scroll position in Update only while this is true.
	/// </summary>
	protected bool animate;
									
	protected CSScrollRect scrollrect;

	protected override IEnumerable AwakeEx () {
		yield return InitializationBehaviour.WaitAll (
			base.AwakeEx ()
		);

		scrollrect = GetComponent<CSScrollRect> ();
		// The same scroll rect component must be present, or this line throws.
		scrollrect.onBeginDrag += OnBeginDrag;

		// Scrollbars without a CSScrollBar are skipped, so dragging them will not cancel the
		// easing.
		if(scrollrect.verticalScrollbar != null) {
			CSScrollBar s = scrollrect.verticalScrollbar.GetComponent<CSScrollBar>();
			if(s != null)
				s.onBeginDrag += OnBeginDrag;
		}

		if(scrollrect.horizontalScrollbar != null) {
			CSScrollBar s = scrollrect.horizontalScrollbar.GetComponent<CSScrollBar>();
			if(s != null)
				s.onBeginDrag += OnBeginDrag;
		}
	}

	private void onLeaveMenuState () {
		animate = false;
	}

	private void OnBeginDrag() {
		animate = false;
	}
	
	private void OnBeginScroll(PointerEventData ev) {
		animate = false;
	}
		
	/// <summary>
	/// parentTransformsToAdd counts ancestor offsets to add to the item's own position.
	/// </summary>
	public abstract void SelectionChangedByController (RectTransform rt, int parentTransformsToAdd = 0);
}
