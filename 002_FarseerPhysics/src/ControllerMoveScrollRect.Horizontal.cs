/*
 * Scrolls horizontally to a controller-selected button by easing the normalized x position toward
 * a computed target each frame.
 */
using UnityEngine;

public class ControllerMoveScrollRectHorizontal : ControllerMoveScrollRect {

	private void Update() {
		if(animate) {
			// Each frame closes Speed times the frame time of the remaining gap, using unscaled
			// time so it still runs while the time scale is zero.
			curPos += (desiredPos - curPos) * Speed * Time.unscaledDeltaTime;
			scrollrect.horizontalNormalizedPosition = curPos;
		}
	}

	public override void SelectionChangedByController (RectTransform selectedButton, int parentTransformsToAdd = 0)
	{
		curPos = scrollrect.normalizedPosition.x;

		// Example: content 1000, button 200, view 400 gives factor 400/800 = 0.5; x = -600 becomes
		// 300, and InverseLerp(0, 400, 300) = 0.75.
		desiredPos = Mathf.Clamp01 (Mathf.Abs (Mathf.InverseLerp (0f, scrollrect.viewRect.rect.width,
		                                                          Mathf.Abs ((selectedButton.localPosition.x * 
		           				(scrollrect.content.rect.width - selectedButton.rect.width == 0 ? 1f : 
		            (scrollrect.viewRect.rect.width / (scrollrect.content.rect.width - selectedButton.rect.width))))))));

		animate = true;
	}
}
