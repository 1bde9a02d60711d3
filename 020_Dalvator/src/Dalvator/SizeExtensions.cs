/*
 * Treats two sizes as equal when width and height each differ by less than 0.05.
 */
using System;
using System.Windows;

namespace Dalvator;

public static class SizeExtensions
{
    public static bool AlmostEquals(this Size a, Size b)
    {
        return Math.Abs(a.Width - b.Width) < 0.05 && Math.Abs(a.Height - b.Height) < 0.05;
    }
}
