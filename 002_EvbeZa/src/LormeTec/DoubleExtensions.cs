using System;

namespace QuariVik.Extensions
{
    public static class DoubleExtensions
    {
        /// <summary>
        /// True when the two values are at most maxUlps representable doubles apart (units in the
        /// last place), so values that differ only by rounding count as the same value.
        /// </summary>
        public static bool AlmostEquals(this double value, double other, int maxUlps)
        {
            if (value == other)
                return true;
            if (double.IsNaN(value) || double.IsNaN(other) || double.IsInfinity(value) || double.IsInfinity(other))
                return false;

            long valueBits = BitConverter.DoubleToInt64Bits(value);
            long otherBits = BitConverter.DoubleToInt64Bits(other);
            // Values of different sign are only equal as +0 and -0, handled above.
            if ((valueBits < 0) != (otherBits < 0))
                return false;

            return Math.Abs(valueBits - otherBits) <= maxUlps;
        }
    }
}
