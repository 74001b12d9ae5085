/*
 * Extension methods that draw Unity vectors and floats from a System.Random instance.
 */
using UnityEngine;
using System;
using Random = System.Random;

public static class RandomExtensions {

	/// <summary>
	/// Each component is uniform in [-1, 1) before normalizing. The Vector2 converts to a Vector3
	/// with z set to 0, and an all-zero draw normalizes to zero.
	/// </summary>
	public static Vector3 OnUnitCircle ( this Random random ) {
		Vector2 randomVector = new Vector2();
		for ( int dim = 0; dim < 2; ++dim ) {
			randomVector[dim] = random.Range( -1f, 1f );
		}
		return randomVector.normalized;
	}

	public static Vector3 OnUnitSphere ( this Random random ) {
		Vector3 randomVector = new Vector3();
		for ( int dim = 0; dim < 3; ++dim ) {
			randomVector[dim] = random.Range( -1f, 1f );
		}
		return randomVector.normalized;
	}

	public static float Range ( this Random random, float min, float max ) {
		// Computed in double. For example, min -1, max 1 and NextDouble 0.75 give 0.5.
		double value = min + random.NextDouble() * (max - (double)min);
		return (float)value;
	}

	public static float NextFloat (this Random random) {
		// Yields values in [-float.MaxValue, float.MaxValue); the doubled span is computed in
		// double, where it fits without overflow.
		double value = (double)float.MinValue + random.NextDouble() * (2.0 * float.MaxValue);
		return (float)value;
	}
}
