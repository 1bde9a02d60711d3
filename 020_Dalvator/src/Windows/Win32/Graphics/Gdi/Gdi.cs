#pragma warning disable CS0649 // set by native code
// Hand-written in the form CsWin32 generates (CsWin32 is not available): the GDI types Dalvator uses
// beyond the linked MONITOR_FROM_FLAGS.
namespace Windows.Win32.Graphics.Gdi;

internal readonly unsafe partial struct HDC : IEquatable<HDC>
{
    internal readonly void* Value;

    internal static HDC Null => default;

    public static bool operator ==(HDC left, HDC right) => left.Value == right.Value;

    public static bool operator !=(HDC left, HDC right) => !(left == right);

    public bool Equals(HDC other) => Value == other.Value;

    public override bool Equals(object? obj) => obj is HDC other && Equals(other);

    public override int GetHashCode() => unchecked((int)Value);
}

internal readonly unsafe partial struct HBITMAP : IEquatable<HBITMAP>
{
    internal readonly void* Value;

    internal static HBITMAP Null => default;

    public static bool operator ==(HBITMAP left, HBITMAP right) => left.Value == right.Value;

    public static bool operator !=(HBITMAP left, HBITMAP right) => !(left == right);

    public bool Equals(HBITMAP other) => Value == other.Value;

    public override bool Equals(object? obj) => obj is HBITMAP other && Equals(other);

    public override int GetHashCode() => unchecked((int)Value);

    public static implicit operator HGDIOBJ(HBITMAP value) => new(value.Value);
}

internal readonly unsafe partial struct HGDIOBJ : IEquatable<HGDIOBJ>
{
    internal readonly void* Value;

    internal HGDIOBJ(void* value) => Value = value;

    internal static HGDIOBJ Null => default;

    public static bool operator ==(HGDIOBJ left, HGDIOBJ right) => left.Value == right.Value;

    public static bool operator !=(HGDIOBJ left, HGDIOBJ right) => !(left == right);

    public bool Equals(HGDIOBJ other) => Value == other.Value;

    public override bool Equals(object? obj) => obj is HGDIOBJ other && Equals(other);

    public override int GetHashCode() => unchecked((int)Value);
}

internal readonly unsafe partial struct HMONITOR
{
    internal readonly void* Value;

    internal bool IsNull => Value == null;

    public static implicit operator nint(HMONITOR value) => (nint)value.Value;
}

internal partial struct BITMAPINFOHEADER
{
    internal uint biSize;
    internal int biWidth;
    internal int biHeight;
    internal ushort biPlanes;
    internal ushort biBitCount;
    internal uint biCompression;
    internal uint biSizeImage;
    internal int biXPelsPerMeter;
    internal int biYPelsPerMeter;
    internal uint biClrUsed;
    internal uint biClrImportant;
}

internal partial struct BITMAPINFO
{
    internal BITMAPINFOHEADER bmiHeader;

    /// <summary>The first colour-table entry (an RGBQUAD); unused for 32-bit BI_RGB bitmaps.</summary>
    internal uint bmiColors;
}

internal partial struct BLENDFUNCTION
{
    internal byte BlendOp;
    internal byte BlendFlags;
    internal byte SourceConstantAlpha;
    internal byte AlphaFormat;
}

internal enum DIB_USAGE : uint
{
    DIB_RGB_COLORS = 0U,
}
