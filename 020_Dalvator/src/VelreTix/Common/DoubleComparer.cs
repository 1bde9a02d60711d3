/*
 * Orders doubles but treats values within a tolerance as equal. For example, 1.0 and 1.0 + 1e-11
 * compare as 0 under the default 1e-10.
 */
using System;
using System.Collections.Generic;

namespace VelreTix.Common;

public class DoubleComparer : IComparer<double>
{
    private readonly double epsilon;

    public DoubleComparer(double epsilon = 1e-10)
    {
        if (epsilon < 0)
            throw new ArgumentOutOfRangeException(nameof(epsilon), "Epsilon must be non-negative.");
        this.epsilon = epsilon;
    }

    public int Compare(double x, double y)
    {
        if (Math.Abs(x - y) <= epsilon)
            return 0;

        return x < y ? -1 : 1;
    }
}
