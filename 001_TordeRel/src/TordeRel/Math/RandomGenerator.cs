using System;

namespace TordeRel.Math
{
	public static class RandomGenerator
	{
        /// <summary>
        /// A single shared System.Random is used, seeded from time and not locked, so it is
        /// intended for one thread.
        /// </summary>
        static Random random = new Random();

        public static double value
		{
			get { return random.NextDouble(); }
		}

		/// <summary>
		/// Returns an integer within the specified range.
		/// </summary>
		public static int Range(int minV, int maxV)
		{
			return random.Next(minV, maxV);
		}

		/// <summary>
		/// Returns a floating point value within the specified range.
		/// </summary>
		public static double Range(double minV, double maxV)
		{
            // The result lies in [minV, maxV). Swapped bounds are not rejected and give values in
            // (maxV, minV].
            return random.NextDouble() * (maxV - minV) + minV;
		}
	}
}
