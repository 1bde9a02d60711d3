using System.CodeDom.Compiler;

namespace Windows.Win32.Foundation;

/// <summary>The RECT structure defines a rectangle by the coordinates of its upper-left and lower-right corners.</summary>
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal partial struct RECT
{
    internal int left;

    internal int top;

    internal int right;

    internal int bottom;

    internal RECT(global::System.Drawing.Rectangle value) : this(value.Left, value.Top, value.Right, value.Bottom)
    {
    }

    internal RECT(global::System.Drawing.Point location, global::System.Drawing.Size size) : this(location.X, location.Y, unchecked(location.X + size.Width), unchecked(location.Y + size.Height))
    {
    }

    internal RECT(int left, int top, int right, int bottom)
    {
        this.left = left;
        this.top = top;
        this.right = right;
        this.bottom = bottom;
    }

    internal static RECT FromXYWH(int x, int y, int width, int height) => new RECT(x, y, unchecked(x + width), unchecked(y + height));

    internal readonly int Width => unchecked(right - left);

    internal readonly int Height => unchecked(bottom - top);

    internal readonly bool IsEmpty => left == 0 && top == 0 && right == 0 && bottom == 0;

    internal readonly int X => left;

    internal readonly int Y => top;

    internal readonly global::System.Drawing.Size Size => new global::System.Drawing.Size(Width, Height);

    public static implicit operator global::System.Drawing.Rectangle(RECT value) => new global::System.Drawing.Rectangle(value.left, value.top, value.Width, value.Height);

    public static implicit operator global::System.Drawing.RectangleF(RECT value) => new global::System.Drawing.RectangleF(value.left, value.top, value.Width, value.Height);

    public static implicit operator RECT(global::System.Drawing.Rectangle value) => new RECT(value);
}
