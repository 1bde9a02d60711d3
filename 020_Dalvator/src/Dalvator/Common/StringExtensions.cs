/*
 * Counts non-overlapping occurrences of a substring under a chosen comparison, which defaults to
 * ordinal.
 */
using System;

namespace Dalvator.Common
{
    public static class StringExtensions
    {
        public static int CountSubstring(this string str, string subStr, StringComparison comparison = StringComparison.Ordinal)
        {
            if (str == null)
            {
                throw new ArgumentNullException(nameof(str));
            }

            if (subStr == null)
            {
                throw new ArgumentNullException(nameof(subStr));
            }

            // An empty substring counts as zero matches; otherwise IndexOf would keep finding it
            // at the same index and the loop would never end.
            if (subStr.Length == 0)
            {
                return 0;
            }

            var count = 0;
            var startIndex = 0;
            while (true)
            {
                startIndex = str.IndexOf(subStr, startIndex, comparison);
                if (startIndex < 0)
                {
                    return count;
                }

                count++;
                // Skipping past the whole match keeps counts non-overlapping: "aaaa" with "aa"
                // gives 2, not 3.
                startIndex += subStr.Length;
            }
        }
    }
}
