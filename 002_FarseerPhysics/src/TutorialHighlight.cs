/*
 * Shared state describing the current tutorial highlight: screen center and size, arrow focus size
 * and direction, whether input is blocked, and whether the target is a UI element. It starts
 * disabled in AwakeEx. Set overwrites every field at once, and Disable clears only the enabled
 * flag. Both call SetChanged so observers re-read the state.
 */
using System.Collections;
using UnityEngine;
using TordeRel;

public class TutorialHighlight : InitializationBehaviour
{
	public enum ArrowDirections
	{
		Auto,
		Left,
		Right,
		Top,
		Bottom,
	}

	public bool isHighlightEnabled { get; private set; }

	public Vector2 center { get; private set; }

	public Vector2 size { get; private set; }

	public Vector2 arrowFocusSize { get; private set; }

	public bool blockInput { get; private set; }

	public bool showArrow { get; private set; }

	public ArrowDirections arrowDirection { get; private set; }

	public bool isUiHighlight { get; private set; }

	protected override IEnumerable AwakeEx()
	{
		isHighlightEnabled = false;
		return base.AwakeEx();
	}

	/// <summary>
	/// The previous center, size and arrow values are kept, so readers must check
	/// isHighlightEnabled before using them.
	/// </summary>
	public void Disable()
	{
		isHighlightEnabled = false;
		SetChanged();
	}

	/// <summary>
	/// Replaces all values together and enables the highlight, so no field keeps data from an
	/// earlier Set.
	/// </summary>
	public void Set(Vector2 center, Vector2 size, Vector2 arrowFocusSize, bool blockInput, bool showArrow, ArrowDirections arrowDirection, bool isUiHighlight)
	{
		isHighlightEnabled = true;
		this.center = center;
		this.size = size;
		this.arrowFocusSize = arrowFocusSize;
		this.blockInput = blockInput;
		this.showArrow = showArrow;
		this.arrowDirection = arrowDirection;
		this.isUiHighlight = isUiHighlight;
		SetChanged();
	}

}
