/*
 * Stores eight render-target blend descriptions inline as fields _0 to _7, so the group has a
 * fixed size inside native structs. It converts them to spans for copying in and out.
 */
#pragma warning disable
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Direct3D;
using Windows.Win32.Graphics.Direct3D11;
using Windows.Win32.Graphics.Gdi;
using Windows.Win32.Graphics.Dxgi;
using Windows.Win32.Graphics.Dxgi.Common;
using Windows.Win32.System.Com;
namespace Windows.Win32.Graphics.Direct3D11;

internal struct __D3D11_RENDER_TARGET_BLEND_DESC_8
{
    private const int SpanLength = 8;
    internal D3D11_RENDER_TARGET_BLEND_DESC _0;
    internal D3D11_RENDER_TARGET_BLEND_DESC _1;
    internal D3D11_RENDER_TARGET_BLEND_DESC _2;
    internal D3D11_RENDER_TARGET_BLEND_DESC _3;
    internal D3D11_RENDER_TARGET_BLEND_DESC _4;
    internal D3D11_RENDER_TARGET_BLEND_DESC _5;
    internal D3D11_RENDER_TARGET_BLEND_DESC _6;
    internal D3D11_RENDER_TARGET_BLEND_DESC _7;

    internal readonly int Length => SpanLength;

    internal unsafe readonly void CopyTo(Span<D3D11_RENDER_TARGET_BLEND_DESC> target, int length = SpanLength)
    {
        fixed (D3D11_RENDER_TARGET_BLEND_DESC* first = &_0)
        {
            // Reading eight elements from &_0 relies on the fields lying back to back in
            // declaration order. Slice throws when length is negative or above 8, and CopyTo
            // throws when target is shorter than length.
            new ReadOnlySpan<D3D11_RENDER_TARGET_BLEND_DESC>(first, SpanLength).Slice(0, length).CopyTo(target);
        }
    }

    internal unsafe readonly D3D11_RENDER_TARGET_BLEND_DESC[] ToArray(int length = SpanLength)
    {
        fixed (D3D11_RENDER_TARGET_BLEND_DESC* first = &_0)
        {
            return new ReadOnlySpan<D3D11_RENDER_TARGET_BLEND_DESC>(first, SpanLength).Slice(0, length).ToArray();
        }
    }

    public static unsafe implicit operator __D3D11_RENDER_TARGET_BLEND_DESC_8(ReadOnlySpan<D3D11_RENDER_TARGET_BLEND_DESC> value)
    {
        __D3D11_RENDER_TARGET_BLEND_DESC_8 result;
        Unsafe.SkipInit(out result);
        Span<D3D11_RENDER_TARGET_BLEND_DESC> span = new Span<D3D11_RENDER_TARGET_BLEND_DESC>(&result._0, SpanLength);
        value.CopyTo(span);
        int num = value.Length;
        // With a 3-element input, _0 to _2 are copied and Slice(3, 5).Clear() zeroes _3 to _7, so
        // SkipInit never leaves a slot uninitialized. An input of more than eight elements makes
        // CopyTo throw.
        span.Slice(num, SpanLength - num).Clear();
        return result;
    }
}
