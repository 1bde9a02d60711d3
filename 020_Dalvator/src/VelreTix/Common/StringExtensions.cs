/*
 * Counts non-overlapping occurrences of a substring. An empty search string gives 0.
 */
using System;

namespace VelreTix.Common;

public static class StringExtensions
{
    public static int CountSubstring(this string str, string subStr, StringComparison comparison = StringComparison.Ordinal)
    {
        if (str == null) throw new ArgumentNullException(nameof(str));
        if (subStr == null) throw new ArgumentNullException(nameof(subStr));
        if (subStr.Length == 0) return 0;

        int count = 0;
        int index = 0;
        while (true)
        {
            index = str.IndexOf(subStr, index, comparison);
            if (index < 0) break;

            count++;
            // Jumping past the whole match keeps matches from overlapping, so "aaaa" with "aa"
            // gives 2, not 3.
            index += subStr.Length;
        }

        return count;
    }
}
