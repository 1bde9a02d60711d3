/*
 * Describes a three-dimensional texture for native calls. In place of the 2D form's array size and
 * sample description it has a Depth field, and it keeps the same usage and flag fields with the
 * same raw uint storage.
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
internal struct D3D11_TEXTURE3D_DESC
{
    internal uint Width;

    internal uint Height;

    internal uint Depth;

    internal uint MipLevels;

    internal DXGI_FORMAT Format;

    internal D3D11_USAGE Usage;

    /// <summary>
    /// Setting BindFlags writes the enum's bits straight into this field. Reading the property back
    /// returns the same value, even for combinations the enum does not name.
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
}
