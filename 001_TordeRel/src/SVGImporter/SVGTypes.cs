/*
 * SVG import types: a shape interface exposing SVGPath arrays, and enums for format, compression,
 * shape kind and gradients.
 */
namespace SVGImporter
{
	public interface ISVGShape
	{
		SVGPath[] shape { get; }
	}

	public enum SVGAssetFormat
	{
		Opaque,
		Transparent,
		uGUI
	}

	public enum SVGMeshCompression
	{
		Off,
		Low,
		Medium,
		High
	}

	public enum SVGShapeType
	{
		NONE,
		FILL,
		STROKE,
		ANTIALIASING
	}

	public enum SVGUseGradients
	{
		Always,
		Auto,
		Never
	}
}
