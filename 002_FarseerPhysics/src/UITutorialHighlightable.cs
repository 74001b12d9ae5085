/*
 * Highlightable for a UI element that registers under its game object's name unless highlightName
 * is changed from "Auto". Its screen center is the RectTransform position projected with the GUI
 * camera service, plus the center offset. When size is zero, the size comes from the rect, and the
 * arrow focus size is always zero.
 */
using UnityEngine;
using System.Collections;
using TordeRel;

public class UITutorialHighlightable : TutorialHighlightable
{	
	const string AutoName = "Auto";

	private Camera guiCamera;

	public string highlightName = AutoName;	
	public Vector2 center = Vector2.zero;

	public Vector2 size = Vector2.zero;
	public TutorialHighlight.ArrowDirections arrowDirection;

	protected override IEnumerable AwakeEx()
	{
		yield return WaitAll(
			base.AwakeEx(),
			GetService(out guiCamera));

		// The "Auto" name is replaced by the object's name once, after the camera service has
		// resolved.
		if(highlightName == AutoName)
			highlightName = gameObject.name;

		isUiHighlight = true;
	}

	protected override void OnEnableEx()
	{
		base.OnEnableEx();
		Set(highlightName);
	}

	public override void GetArea(out Vector2 center, out Vector2 size, out Vector2 arrowFocusSize)
	{
		var rect = GetComponent<RectTransform>();

		// A zero size is filled from the rect on the first call and stored in the field. For
		// example, a 200 by 50 rect gives (200, 50), and later rect resizes are not picked up.
		if(this.size == Vector2.zero && rect != null)
		{
			this.size = new Vector2(rect.rect.width, rect.rect.height);
		}

		center = this.center + RectTransformUtility.WorldToScreenPoint(guiCamera, rect.position);
		size = this.size;
		// UI highlights always report a zero arrow focus size, unlike world highlightables, which
		// fall back to their size.
		arrowFocusSize = Vector2.zero;
	}

	public override TutorialHighlight.ArrowDirections GetArrowDirection()
	{
		return arrowDirection;
	}

}
