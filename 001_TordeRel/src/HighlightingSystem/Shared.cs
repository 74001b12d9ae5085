/*
 * Enums that choose anti-aliasing (quality settings, off, or 2x/4x/8x MSAA) and blur directions.
 */
using UnityEngine;


namespace HighlightingSystem
{
	public enum AntiAliasing
	{
		QualitySettings,
		Disabled,
		MSAA2x,
		MSAA4x,
		MSAA8x
	}

	public enum BlurDirections
	{
		Diagonal,
		Straight,
		All
	}
}
