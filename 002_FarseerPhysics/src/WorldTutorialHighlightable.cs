/*
 * Highlightable for a scene object that registers under its game object's name unless
 * highlightName is changed from "Auto". GetArea projects the transform position through
 * Camera.main into screen pixels and adds the center offset. The arrow focus size falls back to
 * the highlight size when left at (0, 0).
 */
using System.Collections;
using TordeRel;
using UnityEngine;

public class WorldTutorialHighlightable : TutorialHighlightable
{
	const string AutoName = "Auto";

	private Camera worldCamera;

	[SerializeField]
	private TutorialHighlight.ArrowDirections arrowDirection;

	private Vector2 offset;

	[SerializeField]
	private string highlightName = AutoName;

	[SerializeField]
	private Vector2 center = Vector2.zero;

	[SerializeField]
	private Vector2 size = Vector2.zero;

	[Tooltip("If (0, 0) the size is used instead")]
	[SerializeField]
	private Vector2 arrowFocusSize = Vector2.zero;

	protected override IEnumerable AwakeEx()
	{
		if(highlightName == AutoName)
		{
			highlightName = gameObject.name;
		}

		// The center is copied once here, so later changes to center are not seen by GetArea.
		offset = center; 

		// The main camera is captured once on awake rather than looked up on each GetArea call.
		worldCamera = Camera.main;

		return base.AwakeEx();
	}

	protected override void OnEnableEx()
	{
		base.OnEnableEx();
		Set(highlightName);
	}

	public override void GetArea(out Vector2 center, out Vector2 size, out Vector2 arrowFocusSize)
	{
		arrowFocusSize = this.arrowFocusSize;

		// For example, with arrowFocusSize (0, 0) and size (2, 3), the reported arrow focus size
		// is (2, 3).
		if(this.arrowFocusSize == Vector2.zero)
		{
			arrowFocusSize = this.size;
		}

		// The world position is converted to screen pixels with the captured camera before the
		// offset is added.
		center = offset + RectTransformUtility.WorldToScreenPoint(worldCamera, transform.position);
		size = this.size;
	}

	public override TutorialHighlight.ArrowDirections GetArrowDirection()
	{
		return arrowDirection;
	}
}
