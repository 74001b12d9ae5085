// Stand-in for the Unity engine's random number source (UnityEngine.Random): a seedable xorshift128 generator.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static uint s0, s1, s2, s3;

		static Random() { InitState(Environment.TickCount); }

		public static void InitState(int seed)
		{
			s0 = (uint)seed;
			s1 = s0 * 1812433253u + 1u;
			s2 = s1 * 1812433253u + 1u;
			s3 = s2 * 1812433253u + 1u;
		}

		static uint NextUInt()
		{
			uint t = s0 ^ (s0 << 11);
			s0 = s1; s1 = s2; s2 = s3;
			s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
			return s3;
		}

		public static float value => (NextUInt() & 0x7FFFFFu) / 8388607f;

		public static float Range(float min, float max) { return min + (max - min) * value; }

		public static int Range(int min, int max)
		{
			if (min < max) return (int)(min + NextUInt() % (uint)((long)max - min));
			if (min > max) return (int)(min - NextUInt() % (uint)((long)min - max));
			return min;
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				float angle = value * 2f * (float)Math.PI;
				float radius = (float)Math.Sqrt(value);
				return new Vector2((float)Math.Cos(angle) * radius, (float)Math.Sin(angle) * radius);
			}
		}
	}
}
