/*
 * Hashes bytes into an int with an FNV-1a style loop: each byte is xored in, then the value is
 * multiplied, wrapping on overflow. Shift-and-mix steps then spread the bits. Empty input returns
 * a fixed value.
 */
namespace TordeRel.Math
{
    public static class FastHash
    {
        public static int ComputeHash(params byte [] data)
        {
            int hash = unchecked((int)2166136261);

            // Calculate main hash
            for (int i = 0; i < data.Length; i++)
                hash = (data[i] ^ hash) * 16777619;

            // Scramble
            hash += hash << 13;
            hash ^= hash >> 7;
            hash += hash << 3;
            hash ^= hash >> 17;
            hash += hash << 5;

            return hash;
        }
    }
}
