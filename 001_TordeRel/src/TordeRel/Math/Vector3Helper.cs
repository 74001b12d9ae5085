/*
 * Vector helpers: projecting one vector onto another's direction, and rotating in the xy plane
 * through Vector2Helper.Rotate while keeping z.
 */
using UnityEngine;

namespace TordeRel.Math
{
	public static class Vector3Helper
	{
		public static Vector3 Project(Vector3 vector, Vector3 onNormal)
		{
			float sqrMagnitude = Vector3.Dot(onNormal, onNormal);
			// A zero normal gives zero instead of dividing by zero.
			if (sqrMagnitude == 0f)
				return Vector3.zero;
			// Projecting (2,3,0) onto (2,0,0) gives 4/4 = 1, so (2,0,0).
			return onNormal * (Vector3.Dot(vector, onNormal) / sqrMagnitude);
		}

		// Rotates counterclockwise about the z axis by degrees; z is kept.
		public static Vector3 RotateAroundZ(this Vector3 v, float degrees)
		{
			Vector2 rotated = Vector2Helper.Rotate(new Vector2(v.x, v.y), degrees);
			return new Vector3(rotated.x, rotated.y, v.z);
		}
	}
}
