/*
 * Immutable holder for a frame's width, height and stripe count plus per-row hash and key arrays,
 * stored as passed; only this assembly can construct one.
 */
#region


using CommunityToolkit.HighPerformance;

#endregion

namespace Dalvator;

public sealed class PreprocessedFrame
{
    internal PreprocessedFrame(int width, int height, int stripes, uint[] rowHash, ulong[] key)
    {
        Width = width;
        Height = height;
        Stripes = stripes;
        RowHash = rowHash;
        Key = key;
    }

    public int Width { get; }
    public int Height { get; }
    public int Stripes { get; }
    public uint[] RowHash { get; }
    public ulong[] Key { get; }
}
