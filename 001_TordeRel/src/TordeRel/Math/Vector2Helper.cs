/*
 * 2D vector helpers: tolerance comparison, distance from a point to a segment, a segment-crossing
 * test, projection, and rotation about the origin or about a pivot.
 */
using UnityEngine;

namespace TordeRel.Math
{
	public static class Vector2Helper
	{
		public static bool Approximates(this Vector2 a, Vector2 b)
		{
			return Mathf.Approximately(a.x, b.x) && Mathf.Approximately(a.y, b.y);
		}

		public static float DistanceFromLineSegment(Vector2 point, Vector2 start, Vector2 end)
		{
			var segment = end - start;
			float sqrLength = Vector2.Dot(segment, segment);
			// A zero-length segment is a single point, so the distance is measured to start.
			if (sqrLength == 0f)
				return Vector2.Distance(point, start);
			// t is the clamped position of the nearest point along the segment. For start (0,0),
			// end (4,0) and point (6,3), t = 24/16 is clamped to 1, so the distance is measured
			// from (4,0) and equals sqrt(13), about 3.61.
			float t = Mathf.Clamp01(Vector2.Dot(point - start, segment) / sqrLength);
			return Vector2.Distance(point, start + segment * t);
		}

		// True when segment a1-a2 crosses segment b1-b2; touching end points count as crossing.
		public static bool FasterLineSegmentIntersection(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2)
		{
			var a = a2 - a1;
			var b = b1 - b2;
			var c = a1 - b1;
			float denominator = a.y * b.x - a.x * b.y;
			// Parallel or collinear segments give a zero denominator and count as not crossing,
			// even when they overlap.
			if (denominator == 0f)
				return false;
			float alpha = b.y * c.x - b.x * c.y;
			float beta = a.x * c.y - a.y * c.x;
			// alpha and beta are the crossing parameters multiplied by the denominator, so both
			// must lie between 0 and the denominator; its sign decides which way the bounds run,
			// which avoids a division.
			if (denominator > 0f)
				return alpha >= 0f && alpha <= denominator && beta >= 0f && beta <= denominator;
			return alpha <= 0f && alpha >= denominator && beta <= 0f && beta >= denominator;
		}

		public static Vector2 Project(Vector2 vector, Vector2 onNormal)
		{
			return UnityExtensions.Vector2Project(vector, onNormal);
		}

		// Rotates counterclockwise by degrees.
		public static Vector2 Rotate(this Vector2 v, float degrees)
		{
			float radians = degrees * Mathf.Deg2Rad;
			float sin = Mathf.Sin(radians);
			float cos = Mathf.Cos(radians);
			// The 2D rotation matrix, so (1,0) rotated by 90 degrees gives about (0,1).
			return new Vector2(v.x * cos - v.y * sin, v.x * sin + v.y * cos);
		}

		public static Vector2 RotateAroundPivot(this Vector2 v, Vector2 pivot, float degrees)
		{
			return pivot + Rotate(v - pivot, degrees);
		}
	}
}
