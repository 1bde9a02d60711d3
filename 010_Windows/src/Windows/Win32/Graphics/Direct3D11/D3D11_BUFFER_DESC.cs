/*
 * Describes a Direct3D 11 buffer as a plain value type laid out for passing to native code: its
 * byte size, usage, stride and three flag sets. ID3D11Buffer.GetDesc fills one in.
 */
#pragma warning disable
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

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal struct D3D11_BUFFER_DESC
{
    internal uint ByteWidth;

    internal D3D11_USAGE Usage;

    /// <summary>
    /// The flags are stored as a raw uint so the field keeps a four-byte unsigned slot, while the
    /// property exposes the enum. The casts are unchecked, so any bit combination round-trips
    /// unchanged.
    /// </summary>
    private uint _BindFlags;

    internal D3D11_BIND_FLAG BindFlags
    {
        readonly get => (D3D11_BIND_FLAG)_BindFlags;

        set => _BindFlags = (uint)value;
    }

    private uint _CPUAccessFlags;

    internal D3D11_CPU_ACCESS_FLAG CPUAccessFlags
    {
        readonly get => (D3D11_CPU_ACCESS_FLAG)_CPUAccessFlags;

        set => _CPUAccessFlags = (uint)value;
    }

    private uint _MiscFlags;

    internal D3D11_RESOURCE_MISC_FLAG MiscFlags
    {
        readonly get => (D3D11_RESOURCE_MISC_FLAG)_MiscFlags;

        set => _MiscFlags = (uint)value;
    }

    internal uint StructureByteStride;
}
