using System.Diagnostics;

namespace Common
{
    public static class StopwatchHelper
    {
        /// <summary>
        /// Whole milliseconds from a <see cref="Stopwatch.GetTimestamp"/> value until now.
        /// </summary>
        public static long GetDurationInWholeMillisecondsSince(this long startTimestamp) =>
            (Stopwatch.GetTimestamp() - startTimestamp) * 1000 / Stopwatch.Frequency;

        /// <summary>
        /// Whole microseconds between two <see cref="Stopwatch.GetTimestamp"/> values.
        /// </summary>
        public static long GetDurationInWholeMicroseconds(long startTimestamp, long endTimestamp) =>
            (long)((endTimestamp - startTimestamp) * (1_000_000.0 / Stopwatch.Frequency));
    }
}
