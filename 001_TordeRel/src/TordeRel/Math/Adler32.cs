namespace TordeRel.Math
{
    /// <summary>
    /// http://en.wikipedia.org/wiki/Adler-32
    /// </summary>
    public static class Adler32
    {
        /// <summary>
        /// Computes a check sum of the given data.
        /// </summary>
        public static uint ComputeChecksum(byte [] bytes, uint previousCheckSum = 1)
        {
            uint checksum = previousCheckSum;
            int idx = 0;
            int len = bytes.Length;

            // The previous checksum splits into its low sum s1 and high sum s2, so chunks can be
            // chained. The default of 1 is the initial Adler state.
            uint s1 = checksum & 0xFFFF;
            uint s2 = checksum >> 16;

            while (len > 0)
            {
                // We can go n bytes before we have to modulate. The largest 32 bit
                // number is 0xffffffff (2^32 - 1), therefore we calculate:
                // -1 + 2^32 - 1 >= 255 * n * (n + 1) / 2
                int n = 3800 > len ? len : 3800;
                len -= n;
                while (--n >= 0)
                {
                    s1 = s1 + (bytes[idx++] & 0xFFu);
                    s2 = s2 + s1;
                }
                // 65521 is the largest prime below 2^16. Reducing once per chunk keeps both sums
                // under it.
                s1 %= 65521;
                s2 %= 65521;
            }

            checksum = (s2 << 16) | s1;
            return checksum;
        }
    }
}
