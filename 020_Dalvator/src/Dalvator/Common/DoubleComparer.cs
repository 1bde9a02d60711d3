using System;
using System.Collections.Generic;

namespace Dalvator.Common
{
    /// <summary>
    /// Comparator for doubles within given allowable error epsilon
    /// </summary>
    public class DoubleComparer : IComparer<double>
    {
        /// <summary>
        /// Allowable error
        /// </summary>
        private readonly double epsilon;

        /// <summary>
        /// Initializes a new instance of the <see cref="DoubleComparer"/> class.
        /// </summary>
        /// <param name="epsilon">Maximum allowable error for comparision</param>
        public DoubleComparer(double epsilon = 1e-10)
        {
            // Zero is allowed and makes the comparison exact.
            if (epsilon < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(epsilon), "Epsilon must be non-negative.");
            }

            this.epsilon = epsilon;
        }

        /// <summary>
        /// Compares doubles accounting for given allowable error epsilon
        /// </summary>
        /// <param name="x">An argument to compare</param>
        /// <param name="y">An argument to compare</param>
        /// <returns>
        /// 0 if x-epsilon&lt;=y&lt;=x+epsilon.
        /// -1 if y&gt;x+epsilon,
        /// 1 if y&lt;x-epsilon
        /// </returns>
        public int Compare(double x, double y)
        {
            // Not transitive: with epsilon 1, 0 equals 0.8 and 0.8 equals 1.6, but 0 is less than
            // 1.6, so sorting may be inconsistent.
            if (Math.Abs(x - y) <= this.epsilon)
            {
                return 0;
            }

            // NaN on either side lands here and returns 1, since every comparison with NaN is
            // false.
            if (y > x)
            {
                return -1;
            }

            return 1;
        }
    }
}
