using System;

namespace Common
{
    public static class MathEx
    {
        /// <summary>
        /// Limits value to [min, max] and throws if min &gt; max. Clamp(12, 0, 10) returns 10, and
        /// Clamp(5, 0, 10) returns 5.
        /// </summary>
        public static T Clamp<T>(this T value, T min, T max)
            where T : IComparable<T>
        {
            if (min.CompareTo(max) > 0)
            {
                throw new ArgumentException("min > max");
            }
            if (value.CompareTo(min) < 0)
            {
                return min;
            }
            if (value.CompareTo(max) > 0)
            {
                return max;
            }
            return value;
        }
    }
}
