/*
 * Finds a monitor's position in DXGI enumeration order. Outputs of every adapter are counted with
 * one running index, and the index of the output whose device name matches is returned; if none
 * matches, it throws.
 */
using System;
using SharpDX.DXGI;

namespace FFmpeg;

public static class DxgiUtils
{
    public static int GetMonitorIndex(string monitorName)
    {
        var index = -1;
        var currentIndex = 0;

        using (var factory = new Factory1())
        {
            foreach (var adapter in factory.Adapters1)
            {
                foreach (var output in adapter.Outputs)
                {
                    // A match does not stop the loop, so with duplicate names the last one wins.
                    // Two outputs on adapter 0 and one on adapter 1 give that last output index 2.
                    if (output.Description.DeviceName == monitorName)
                    {
                        index = currentIndex;
                    }

                    currentIndex++;

                    output.Dispose();
                }

                adapter.Dispose();
            }
        }

        if (index == -1)
        {
            throw new InvalidOperationException($"Monitor \"{monitorName}\" not found.");
        }

        return index;
    }
}
