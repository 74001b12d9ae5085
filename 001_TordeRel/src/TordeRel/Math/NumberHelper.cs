namespace TordeRel.Math
{
	public static class NumberHelper
	{
		// Rounds to a multiple: with multiple 0.5, Floor(1.3) is 1.0 and Ceil(1.3) is 1.5.
		public static float Ceil(float value, float multiple)
		{
			return (float)System.Math.Ceiling(value / multiple) * multiple;
		}

		public static float Floor(float value, float multiple)
		{
			return (float)System.Math.Floor(value / multiple) * multiple;
		}

		public static float Round(float value, float multiple)
		{
			return (float)System.Math.Round(value / multiple, System.MidpointRounding.AwayFromZero) * multiple;
		}

		// Wraps an index into 0..count-1, also from below: -1 becomes count-1.
		public static int WrapIndex(this int index, int count)
		{
			int wrapped = index % count;
			return wrapped < 0 ? wrapped + count : wrapped;
		}
	}
}
