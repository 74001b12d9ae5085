using UnityEngine;

public static class UnityExtensions
{
	public static Vector2 Vector2Project(Vector2 vector, Vector2 onNormal)
	{
		float sqrMagnitude = Vector2.Dot(onNormal, onNormal);
		if (sqrMagnitude == 0f)
			return Vector2.zero;
		return onNormal * (Vector2.Dot(vector, onNormal) / sqrMagnitude);
	}

	// The same seed always gives the same value; the engine's random state is not touched.
	public static float RandomRangeWithSeed(this int seed, float min, float max)
	{
		return min + (float)new System.Random(seed).NextDouble() * (max - min);
	}
}
