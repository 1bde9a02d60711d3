using System;
using System.Collections.Generic;

namespace Common
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// True when value equals one of values, e.g. key.In(Key.LeftCtrl, Key.RightCtrl).
        /// </summary>
        public static bool In<T>(this T value, params T[] values) =>
            Array.IndexOf(values, value) >= 0;
    }
}
