/*
 * Vertical version of the controller scroll helper, which also sums ancestor offsets for nested
 * items.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControllerMoveScrollRectVertical : ControllerMoveScrollRect {

	/// <summary>
	/// Local y distance that maps to the top of the list in the target calculation.
	/// </summary>
	public float AbsolutOffsetOfFirstEntry;
	 
	private void Update() {
		if(animate) {
			curPos += (desiredPos - curPos) * Speed * Time.unscaledDeltaTime;
			scrollrect.verticalNormalizedPosition = curPos;
		}
	}

	public override void SelectionChangedByController (RectTransform selectedButton, int parentTransformsToAdd = 0)
	{
		float y = selectedButton.localPosition.y;
		
		var transform = selectedButton;
		// Each of the first parentTransformsToAdd ancestors must carry a RectTransform, or
		// GetComponent returns null and the next line throws.
		for (int i = 0; i < parentTransformsToAdd; ++i) {
			transform = transform.parent.GetComponent<RectTransform>();
			y += transform.localPosition.y;
		}
		
		curPos = scrollrect.verticalNormalizedPosition;
		// Inverted because 1 is the top in verticalNormalizedPosition. Example: offset 50, view
		// 500, content 1500, button 100, y = -700 gives 250, then InverseLerp gives 200/450 ≈
		// 0.44, and the target is ≈ 0.56.
		desiredPos = 1 - Mathf.Abs (Mathf.InverseLerp (AbsolutOffsetOfFirstEntry, scrollrect.viewRect.rect.height, 
		                                               Mathf.Abs ((y * 
		           				(scrollrect.content.rect.height - selectedButton.rect.height == 0 ? 1f : 
		            (scrollrect.viewRect.rect.height / (scrollrect.content.rect.height - selectedButton.rect.height)))))));
		
		animate = true;
	}
}
