/*
 * Enums for polygon clipping: the boolean operation, plus internal edge direction and edge side.
 */
namespace SVGImporter.ClipperLib
{
	public enum ClipType
	{
		ctIntersection,
		ctUnion,
		ctDifference,
		ctXor
	}

	internal enum Direction
	{
		dRightToLeft,
		dLeftToRight
	}

	internal enum EdgeSide
	{
		esLeft,
		esRight
	}
}
