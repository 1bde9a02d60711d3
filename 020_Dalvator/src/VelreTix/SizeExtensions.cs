/*
 * Compares two sizes with a tolerance strictly below 0.05 on each dimension.
 */
using System;
using System.Windows;

namespace VelreTix;

public static class SizeExtensions
{
    public static bool AlmostEquals(this Size a, Size b) =>
        Math.Abs(a.Width - b.Width) < 0.05 && Math.Abs(a.Height - b.Height) < 0.05;
}
