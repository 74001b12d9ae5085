/*
 * Stores a float as an IEEE 754 half-precision bit pattern in a ushort. Constructing from float or
 * double narrows to 16 bits; the implicit float conversion widens back exactly, but precision lost
 * at construction stays lost.
 */
using System;
using System.Runtime.InteropServices;

namespace TordeRel.Math
{
    /// <summary>
    /// Structure that represents a 16-bit floating point value.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct Float16
    {
        // Internal value
        ushort float16;

        // Constructors
        public Float16(float f)
        {
            float16 = From32To16(f);
        }
        public Float16(double f)
        {
            float16 = From32To16((float)f);
        }

        #region CONVERSION UTILITY FUNCTIONS

        public static implicit operator float(Float16 f16)
        {
            return From16To32(f16.float16);
        }
        public static explicit operator Float16(float f)
        {
            return new Float16(f);
        }

        /// <summary>
        /// Moves the half's sign, exponent and mantissa into single-precision positions. An
        /// all-ones exponent stays infinity or NaN, and a normal exponent is rebiased. A subnormal
        /// half is normalized by shifting the mantissa until its leading bit appears. Example:
        /// 0x3C00 gives exponent 0x3C00 + 114688 = 0x1FC00, which shifted left 13 is 0x3F800000, or
        /// 1.0f.
        /// </summary>
        static float From16To32(ushort hbits)
        {
            int mant = hbits & 1023;
            int exp = hbits & 31744;
            if (exp == 31744)
                exp = 261120;
            else if (exp != 0)
                exp += 114688;
            else if (mant != 0)
            {
                exp = 115712;
                do
                {
                    mant <<= 1;
                    exp -= 1024;
                }
                while ((mant & 1024) == 0);
                mant &= 1023;
            }
            return BitConverter.ToSingle(BitConverter.GetBytes((hbits & 32768) << 16 | (exp | mant) << 13), 0);
        }

        static ushort From32To16(float fval)
        {
            Int32 fint = BitConverter.ToInt32(BitConverter.GetBytes(fval), 0);
            Int32 sign = (fint >> 16) & 0x8000;
            // Adding 0x1000 rounds at the bit just below the kept mantissa bits, and a carry can
            // raise the exponent. Example: 1.0f is 0x3F800000, so val is 0x3F801000, and (val -
            // 0x38000000) >> 13 gives 0x3C00.
            Int32 val = (fint & 0x7fffffff) + 0x1000;

            // Too large for a half: infinity and NaN keep their top mantissa bits, and a finite
            // value overflows to infinity. A value pushed over only by rounding clamps to the
            // largest finite half.
            if (val >= 0x47800000)
            {
                if ((fint & 0x7fffffff) >= 0x47800000)
                {
                    if (val < 0x7F800000)
                        return (ushort)(sign | 0x7C00);
                    return (ushort)(sign | 0x7C00 | (fint & 0x007FFFFF) >> 13);
                }
                return (ushort)(sign | 0x7BFF);
            }

            if (val >= 0x38800000)
                return (ushort)(sign | val - 0x38000000 >> 13);

            // Below the subnormal range the result is a signed zero; between that and the normal
            // range, a rounded subnormal is built.
            if (val < 0x33000000)
                return (ushort)sign;

            val = (fint & 0x7fffffff) >> 23;
            return (ushort)(sign | ((fint & 0x7fffff | 0x800000) + (0x800000 >> val - 102) >> 126 - val));
        }
        #endregion
    }


}
