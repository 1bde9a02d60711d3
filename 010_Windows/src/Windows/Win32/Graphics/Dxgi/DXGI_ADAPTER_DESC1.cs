using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using Windows.Win32;
using Windows.Win32.Foundation;
namespace Windows.Win32.Graphics.Dxgi;

/// <summary>
/// Describes an adapter (or video card) using DXGI 1.1.
/// </summary>
/// <remarks>
/// <para>The <b>DXGI_ADAPTER_DESC1</b> structure describes a display adapter.</para>
/// <para></para>
/// <para><a href="https://learn.microsoft.com/windows/win32/api/dxgi/ns-dxgi-dxgi_adapter_desc1">Read more on docs.microsoft.com</a>.</para>
/// </remarks>
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal struct DXGI_ADAPTER_DESC1
{
	internal __char_128 Description;      // A string that contains the adapter description.
	internal uint VendorId;               // The PCI ID of the hardware vendor. Use the following table to identify the specific vendor.  <table>   <tr>     <th>Vendor</th>     <th>ID</th>   </tr>   <tr>     <td>ATI&#160;Technologies</td>     <td>0x1002</td>   </tr>   <tr>     <td>Creative&#160;Labs</td>     <td>0x1102</td>   </tr>   <tr>     <td>NVIDIA</td>     <td>0x10DE</td>   </tr>   <tr>     <td>Matrox</td>     <td>0x102B</td>   </tr>   <tr>     <td>S3&#160;Graphics</td>     <td>0x5333</td>   </tr></table>
	internal uint DeviceId;               // The PCI ID of the hardware device. There is no universal list of hardware devices; the possible values are determined by the hardware vendor.
	internal uint SubSysId;               // The PCI ID of the sub system. There is no universal list of sub systems; the possible values are determined by the hardware vendor.
	internal uint Revision;               // The PCI ID of the revision number of the adapter. There is no universal list of adapter revision numbers; the possible values are determined by the hardware vendor.
	internal nuint DedicatedVideoMemory;  // The number of bytes of dedicated video memory that are not shared with the CPU.
	internal nuint DedicatedSystemMemory; // The number of bytes of dedicated system memory that are not shared with the CPU. This memory is allocated from available system memory at boot time.
	internal nuint SharedSystemMemory;    // The number of bytes of shared system memory. This is the maximum value of system memory that may be consumed by the adapter during operation. Any incidental memory consumed by the driver as it manages and uses video memory is additional.
	internal LUID AdapterLuid;            // A unique value that identifies the adapter. See LUID for a definition of the structure.
	private uint _Flags;                  // A value from DXGI_ADAPTER_FLAG enum that describes the adapter/Indicates whether this is the render adapter (DXGI_ADAPTER_FLAG_NONE) or the remote display adapter (DXGI_ADAPTER_FLAG_REMOTE).

	// A value from DXGI_ADAPTER_FLAG enum that describes the adapter/Indicates whether this is the render adapter (DXGI_ADAPTER_FLAG_NONE) or the remote display adapter (DXGI_ADAPTER_FLAG_REMOTE).
	internal DXGI_ADAPTER_FLAG Flags
	{
		get => (DXGI_ADAPTER_FLAG)_Flags;
		set => _Flags = (uint)value;
	}
}
