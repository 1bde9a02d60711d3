/*
 * Declares the native interop layer for Direct3D 11 device creation, DXGI surfaces and swap
 * chains, WinRT activation and HSTRING handling, window and monitor capture items and the cursor
 * position. Callers pass ordinary `in`, `out` and `ref` arguments, and each wrapper pins them with
 * `fixed` and forwards raw pointers to a DllImport entry point or an interface member. The native
 * HRESULT or BOOL comes back to the caller, so failures show up as return values and not as
 * exceptions. HSTRINGs that native code returns are wrapped in `WindowsDeleteStringSafeHandle`,
 * whose release path calls `PInvoke.WindowsDeleteString`, so disposing or finalizing the handle
 * frees the string. `IUnknown` and `IInspectable` map COM objects through a leading vtable pointer
 * and a `Vtbl` struct whose field order follows the native slot order.
 */
namespace Windows.Win32
{
    /// <summary>Provides helper extension methods on <see cref="global::Windows.Win32.Graphics.Dxgi.IDXGISurface" />.</summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
    internal static unsafe class Graphics_Dxgi_IDXGISurface_Extensions
    {
        /// <inheritdoc cref="global::Windows.Win32.Graphics.Dxgi.IDXGIObject.SetPrivateData" />
        internal static global::Windows.Win32.Foundation.HRESULT SetPrivateData(this global::Windows.Win32.Graphics.Dxgi.IDXGISurface.Interface @this, in global::System.Guid Name, uint DataSize, void* pData)
        {
            // Pinning the `in` Guid gives native code a stable address for the key for the whole
            // call; the pin lasts only until the block ends, so native code must not keep the
            // pointer.
            fixed (global::System.Guid* pName = &Name)
            {
                // Forwards to the interface member and returns its HRESULT as it is; a failed call
                // produces no exception, so callers check the result themselves.
                return @this.SetPrivateData(pName, DataSize, pData);
            }
        }

        /// <inheritdoc cref="global::Windows.Win32.Graphics.Dxgi.IDXGIObject.SetPrivateDataInterface" />
        internal static global::Windows.Win32.Foundation.HRESULT SetPrivateDataInterface(this global::Windows.Win32.Graphics.Dxgi.IDXGISurface.Interface @this, in global::System.Guid Name, global::Windows.Win32.System.Com.IUnknown* pUnknown)
        {
            // Only the Guid needs pinning here; the IUnknown pointer is already unmanaged and goes
            // through unchanged.
            fixed (global::System.Guid* pName = &Name)
            {
                return @this.SetPrivateDataInterface(pName, pUnknown);
            }
        }

        /// <inheritdoc cref="global::Windows.Win32.Graphics.Dxgi.IDXGIObject.GetPrivateData" />
        internal static global::Windows.Win32.Foundation.HRESULT GetPrivateData(this global::Windows.Win32.Graphics.Dxgi.IDXGISurface.Interface @this, in global::System.Guid Name, ref uint pDataSize, void* pData)
        {
            // `pDataSize` is a `ref` because the native call both reads it as the buffer capacity
            // and writes a size back through the same pinned address, so the caller sees the
            // updated value after return.
            fixed (uint* pvDataSize = &pDataSize)
            fixed (global::System.Guid* pName = &Name)
            {
                return @this.GetPrivateData(pName, pvDataSize, pData);
            }
        }

        /// <inheritdoc cref="global::Windows.Win32.Graphics.Dxgi.IDXGIObject.GetParent" />
        internal static global::Windows.Win32.Foundation.HRESULT GetParent(this global::Windows.Win32.Graphics.Dxgi.IDXGISurface.Interface @this, in global::System.Guid riid, out void* ppParent)
        {
            // Pinning the caller's `out` variable lets native code write the parent interface
            // pointer straight into it; the `riid` Guid selects which interface that pointer is.
            fixed (void** ppvParent = &ppParent)
            fixed (global::System.Guid* priid = &riid)
            {
                return @this.GetParent(priid, ppvParent);
            }
        }

        /// <inheritdoc cref="global::Windows.Win32.Graphics.Dxgi.IDXGIDeviceSubObject.GetDevice" />
        internal static global::Windows.Win32.Foundation.HRESULT GetDevice(this global::Windows.Win32.Graphics.Dxgi.IDXGISurface.Interface @this, in global::System.Guid riid, out void* ppDevice)
        {
            // Same pattern as GetParent: the device pointer is written through the pinned `out`
            // slot, and the Guid names the interface requested for it.
            fixed (void** ppvDevice = &ppDevice)
            fixed (global::System.Guid* priid = &riid)
            {
                return @this.GetDevice(priid, ppvDevice);
            }
        }

        /// <inheritdoc cref="global::Windows.Win32.Graphics.Dxgi.IDXGISurface.GetDesc" />
        internal static global::Windows.Win32.Foundation.HRESULT GetDesc(this global::Windows.Win32.Graphics.Dxgi.IDXGISurface.Interface @this, out global::Windows.Win32.Graphics.Dxgi.DXGI_SURFACE_DESC pDesc)
        {
            // The description struct is filled in place through the pinned `out` variable, with no
            // extra copy on the managed side.
            fixed (global::Windows.Win32.Graphics.Dxgi.DXGI_SURFACE_DESC* ppDesc = &pDesc)
            {
                // If the HRESULT reports failure, the caller should not rely on the contents of
                // `pDesc`.
                return @this.GetDesc(ppDesc);
            }
        }

        /// <inheritdoc cref="global::Windows.Win32.Graphics.Dxgi.IDXGISurface.Map" />
        internal static global::Windows.Win32.Foundation.HRESULT Map(this global::Windows.Win32.Graphics.Dxgi.IDXGISurface.Interface @this, out global::Windows.Win32.Graphics.Dxgi.DXGI_MAPPED_RECT pLockedRect, global::Windows.Win32.Graphics.Dxgi.DXGI_MAP_FLAGS MapFlags)
        {
            // Map writes the mapped-rectangle struct into the caller's pinned variable; `MapFlags`
            // is a plain enum value and needs no pinning.
            fixed (global::Windows.Win32.Graphics.Dxgi.DXGI_MAPPED_RECT* ppLockedRect = &pLockedRect)
            {
                return @this.Map(ppLockedRect, MapFlags);
            }
        }
    }
}

namespace Windows.Win32
{
    /// <summary>Provides helper extension methods on <see cref="global::Windows.Win32.Graphics.Dxgi.IDXGISwapChain" />.</summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
    internal static unsafe class Graphics_Dxgi_IDXGISwapChain_Extensions
    {
        /// <inheritdoc cref="global::Windows.Win32.Graphics.Dxgi.IDXGIObject.SetPrivateData" />
        internal static global::Windows.Win32.Foundation.HRESULT SetPrivateData(this global::Windows.Win32.Graphics.Dxgi.IDXGISwapChain.Interface @this, in global::System.Guid Name, uint DataSize, void* pData)
        {
            // The swap-chain wrappers repeat the surface pattern: pin the Guid key, forward the
            // call and hand back the HRESULT.
            fixed (global::System.Guid* pName = &Name)
            {
                return @this.SetPrivateData(pName, DataSize, pData);
            }
        }

        /// <inheritdoc cref="global::Windows.Win32.Graphics.Dxgi.IDXGIObject.SetPrivateDataInterface" />
        internal static global::Windows.Win32.Foundation.HRESULT SetPrivateDataInterface(this global::Windows.Win32.Graphics.Dxgi.IDXGISwapChain.Interface @this, in global::System.Guid Name, global::Windows.Win32.System.Com.IUnknown* pUnknown)
        {
            fixed (global::System.Guid* pName = &Name)
            {
                return @this.SetPrivateDataInterface(pName, pUnknown);
            }
        }

        /// <inheritdoc cref="global::Windows.Win32.Graphics.Dxgi.IDXGIObject.GetPrivateData" />
        internal static global::Windows.Win32.Foundation.HRESULT GetPrivateData(this global::Windows.Win32.Graphics.Dxgi.IDXGISwapChain.Interface @this, in global::System.Guid Name, ref uint pDataSize, void* pData)
        {
            // In/out size parameter: the capacity goes in and the native size comes back through
            // the same pinned `uint`.
            fixed (uint* pvDataSize = &pDataSize)
            fixed (global::System.Guid* pName = &Name)
            {
                return @this.GetPrivateData(pName, pvDataSize, pData);
            }
        }

        /// <inheritdoc cref="global::Windows.Win32.Graphics.Dxgi.IDXGIObject.GetParent" />
        internal static global::Windows.Win32.Foundation.HRESULT GetParent(this global::Windows.Win32.Graphics.Dxgi.IDXGISwapChain.Interface @this, in global::System.Guid riid, out void* ppParent)
        {
            // The parent pointer arrives in the caller's `out` slot; the interface it represents
            // depends on `riid`.
            fixed (void** ppvParent = &ppParent)
            fixed (global::System.Guid* priid = &riid)
            {
                return @this.GetParent(priid, ppvParent);
            }
        }

        /// <inheritdoc cref="global::Windows.Win32.Graphics.Dxgi.IDXGIDeviceSubObject.GetDevice" />
        internal static global::Windows.Win32.Foundation.HRESULT GetDevice(this global::Windows.Win32.Graphics.Dxgi.IDXGISwapChain.Interface @this, in global::System.Guid riid, out void* ppDevice)
        {
            // The device pointer is written through the pinned `out` argument, typed by the
            // requested Guid.
            fixed (void** ppvDevice = &ppDevice)
            fixed (global::System.Guid* priid = &riid)
            {
                return @this.GetDevice(priid, ppvDevice);
            }
        }

        /// <inheritdoc cref="global::Windows.Win32.Graphics.Dxgi.IDXGISwapChain.GetBuffer" />
        internal static global::Windows.Win32.Foundation.HRESULT GetBuffer(this global::Windows.Win32.Graphics.Dxgi.IDXGISwapChain.Interface @this, uint Buffer, in global::System.Guid riid, out void* ppSurface)
        {
            // `Buffer` is a plain index passed by value; only the interface Guid and the output
            // pointer slot need pinning.
            fixed (void** ppvSurface = &ppSurface)
            fixed (global::System.Guid* priid = &riid)
            {
                return @this.GetBuffer(Buffer, priid, ppvSurface);
            }
        }

        /// <inheritdoc cref="global::Windows.Win32.Graphics.Dxgi.IDXGISwapChain.GetDesc" />
        internal static global::Windows.Win32.Foundation.HRESULT GetDesc(this global::Windows.Win32.Graphics.Dxgi.IDXGISwapChain.Interface @this, out global::Windows.Win32.Graphics.Dxgi.DXGI_SWAP_CHAIN_DESC pDesc)
        {
            // The swap-chain description is written directly into the caller's struct.
            fixed (global::Windows.Win32.Graphics.Dxgi.DXGI_SWAP_CHAIN_DESC* ppDesc = &pDesc)
            {
                return @this.GetDesc(ppDesc);
            }
        }

        /// <inheritdoc cref="global::Windows.Win32.Graphics.Dxgi.IDXGISwapChain.ResizeTarget" />
        internal static global::Windows.Win32.Foundation.HRESULT ResizeTarget(this global::Windows.Win32.Graphics.Dxgi.IDXGISwapChain.Interface @this, in global::Windows.Win32.Graphics.Dxgi.Common.DXGI_MODE_DESC pNewTargetParameters)
        {
            // The mode description is an `in` input, so it is pinned read-only and native code
            // reads it during the call.
            fixed (global::Windows.Win32.Graphics.Dxgi.Common.DXGI_MODE_DESC* ppNewTargetParameters = &pNewTargetParameters)
            {
                return @this.ResizeTarget(ppNewTargetParameters);
            }
        }

        /// <inheritdoc cref="global::Windows.Win32.Graphics.Dxgi.IDXGISwapChain.GetFrameStatistics" />
        internal static global::Windows.Win32.Foundation.HRESULT GetFrameStatistics(this global::Windows.Win32.Graphics.Dxgi.IDXGISwapChain.Interface @this, out global::Windows.Win32.Graphics.Dxgi.DXGI_FRAME_STATISTICS pStats)
        {
            // Frame statistics are written into the caller's struct through the pinned pointer.
            fixed (global::Windows.Win32.Graphics.Dxgi.DXGI_FRAME_STATISTICS* ppStats = &pStats)
            {
                return @this.GetFrameStatistics(ppStats);
            }
        }

        /// <inheritdoc cref="global::Windows.Win32.Graphics.Dxgi.IDXGISwapChain.GetLastPresentCount" />
        internal static global::Windows.Win32.Foundation.HRESULT GetLastPresentCount(this global::Windows.Win32.Graphics.Dxgi.IDXGISwapChain.Interface @this, out uint pLastPresentCount)
        {
            // The present count is a single `uint` output, pinned so native code can store into
            // the caller's variable.
            fixed (uint* ppLastPresentCount = &pLastPresentCount)
            {
                return @this.GetLastPresentCount(ppLastPresentCount);
            }
        }
    }
}
namespace Windows.Win32
{
    /// <summary>Provides the ability to index an inline array to get a reference to its elements.</summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
    internal static unsafe class InlineArrayIndexerExtensions
    {
        /// <summary>
        /// Trims a character span at its first null character, which is useful for fixed-size text
        /// buffers. For example, "ab\0cd" gives "ab", a span with no '\0' comes back whole, and an
        /// empty span stays empty.
        /// </summary>
        internal static global::System.ReadOnlySpan<char> SliceAtNull(this global::System.ReadOnlySpan<char> value)
        {
            // IndexOf returns -1 when no null character is present, so the result is either a
            // valid cut position or negative.
            var index = global::System.MemoryExtensions.IndexOf(value, '\0');

            // An index of 0 is still taken, so a span that starts with '\0' becomes empty.
            if (index >= 0)
            {
                return value.Slice(0, index);
            }

            // Reached only when there is no terminator, so the full input comes back unsliced.
            return value;
        }
    }
}
namespace Windows.Win32
{
    /// <summary>
    /// Collects the native entry points and constants. Each DllImport limits the DLL search to
    /// System32, and ExactSpelling stops the runtime from probing A/W-suffixed names.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
    internal static unsafe class PInvoke
    {
        /// <inheritdoc cref="global::Windows.Win32.System.WinRT.RoInitialize" />
        [global::System.Runtime.InteropServices.DllImport("api-ms-win-core-winrt-l1-1-0.dll", ExactSpelling = true)]
        [global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
        internal static extern global::Windows.Win32.Foundation.HRESULT RoInitialize(global::Windows.Win32.System.WinRT.RO_INIT_TYPE initType);

        /// <inheritdoc cref="global::Windows.Win32.System.WinRT.RoUninitialize" />
        [global::System.Runtime.InteropServices.DllImport("api-ms-win-core-winrt-l1-1-0.dll", ExactSpelling = true)]
        [global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
        internal static extern void RoUninitialize();

        /// <inheritdoc cref="global::Windows.Win32.System.WinRT.RoGetActivationFactory" />
        [global::System.Runtime.InteropServices.DllImport("api-ms-win-core-winrt-l1-1-0.dll", ExactSpelling = true)]
        [global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
        internal static extern global::Windows.Win32.Foundation.HRESULT RoGetActivationFactory(global::Windows.Win32.System.WinRT.HSTRING activatableClassId, global::System.Guid* iid, void** factory);

        /// <inheritdoc cref="global::Windows.Win32.System.WinRT.RoGetActivationFactory" />
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static global::Windows.Win32.Foundation.HRESULT RoGetActivationFactory(global::System.Runtime.InteropServices.SafeHandle activatableClassId, in global::System.Guid iid, out void* factory)
        {
            // Records whether DangerousAddRef succeeded, so the finally block releases only a
            // reference that was actually taken.
            bool activatableClassIdAddRef = false;
            // The try covers the null check and the native call, so the reference is dropped even
            // if either throws.
            try
            {
                fixed (void** pfactory = &factory)
                fixed (global::System.Guid* piid = &iid)
                {
                    global::Windows.Win32.System.WinRT.HSTRING __activatableClassId;
                    // A null SafeHandle cannot supply a class id, so it is rejected before any
                    // native call.
                    if (activatableClassId is not null)
                    {
                        // Raising the handle's reference count keeps the underlying HSTRING from
                        // being freed by another thread while native code reads it.
                        activatableClassId.DangerousAddRef(ref activatableClassIdAddRef);
                        // The raw handle value is reinterpreted as an HSTRING only after the
                        // reference is held.
                        __activatableClassId = (global::Windows.Win32.System.WinRT.HSTRING)activatableClassId.DangerousGetHandle();
                    }
                    else
                    {
                        // When this throws, the flag is still false, so the finally block skips
                        // DangerousRelease.
                        throw new global::System.ArgumentNullException(nameof(activatableClassId));
                    }

                    // Calls the raw overload with the pinned Guid and the caller's pinned `out`
                    // slot, so the factory pointer lands directly in `factory`.
                    return RoGetActivationFactory(__activatableClassId, piid, pfactory);
                }
            }
            finally
            {
                // Balances the earlier DangerousAddRef exactly once; without it the handle's
                // reference count would never drop and the string would not be released.
                if (activatableClassIdAddRef)
                {
                    activatableClassId.DangerousRelease();
                }
            }
        }

        /// <inheritdoc cref="global::Windows.Win32.Storage.WinRTStorageWindows.WindowsDeleteString" />
        [global::System.Runtime.InteropServices.DllImport("api-ms-win-core-winrt-string-l1-1-0.dll", ExactSpelling = true)]
        [global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
        internal static extern global::Windows.Win32.Foundation.HRESULT WindowsDeleteString(global::Windows.Win32.System.WinRT.HSTRING @string);

        /// <inheritdoc cref="global::Windows.Win32.Storage.WinRTStorageWindows.WindowsCreateString" />
        [global::System.Runtime.InteropServices.DllImport("api-ms-win-core-winrt-string-l1-1-0.dll", ExactSpelling = true)]
        [global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
        internal static extern global::Windows.Win32.Foundation.HRESULT WindowsCreateString(global::Windows.Win32.Foundation.PCWSTR sourceString, uint length, global::Windows.Win32.System.WinRT.HSTRING* @string);

        /// <inheritdoc cref="global::Windows.Win32.Storage.WinRTStorageWindows.WindowsCreateString" />
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static global::Windows.Win32.Foundation.HRESULT WindowsCreateString(string sourceString, uint length, out global::Windows.Win32.WindowsDeleteStringSafeHandle @string)
        {
            // `fixed` on a string yields a pointer to its first character, or a null pointer for a
            // null string. `length` is not taken from the string, so the caller must pass a count
            // within it.
            fixed (char* psourceString = sourceString)
            {
                // Local slot for the new HSTRING, whose address is handed to the native call.
                global::Windows.Win32.System.WinRT.HSTRING @__string;
                // The raw overload writes the new HSTRING through `&@__string` and returns its
                // HRESULT.
                var __result_psourceString = WindowsCreateString(psourceString, length, &@__string);
                // The safe handle is built whatever the HRESULT is, and it owns the value, so
                // disposing it calls WindowsDeleteString on what was stored.
                @string = new global::Windows.Win32.WindowsDeleteStringSafeHandle((nint)@__string, true);
                // The HRESULT is returned unchanged; callers check it before using the handle's
                // string.
                return __result_psourceString;
            }
        }

        /// <inheritdoc cref="global::Windows.Win32.Graphics.Direct3D11.D3D11CreateDevice" />
        [global::System.Runtime.InteropServices.DllImport("d3d11.dll", ExactSpelling = true)]
        [global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
        internal static extern global::Windows.Win32.Foundation.HRESULT D3D11CreateDevice([global::System.Runtime.InteropServices.Optional] global::Windows.Win32.Graphics.Dxgi.IDXGIAdapter* pAdapter, global::Windows.Win32.Graphics.Direct3D.D3D_DRIVER_TYPE DriverType, global::Windows.Win32.Foundation.HMODULE Software, global::Windows.Win32.Graphics.Direct3D11.D3D11_CREATE_DEVICE_FLAG Flags, [global::System.Runtime.InteropServices.Optional] global::Windows.Win32.Graphics.Direct3D.D3D_FEATURE_LEVEL* pFeatureLevels, uint FeatureLevels, uint SDKVersion, [global::System.Runtime.InteropServices.Optional] global::Windows.Win32.Graphics.Direct3D11.ID3D11Device** ppDevice, [global::System.Runtime.InteropServices.Optional] global::Windows.Win32.Graphics.Direct3D.D3D_FEATURE_LEVEL* pFeatureLevel, [global::System.Runtime.InteropServices.Optional] global::Windows.Win32.Graphics.Direct3D11.ID3D11DeviceContext** ppImmediateContext);

        /// <inheritdoc cref="global::Windows.Win32.Graphics.Direct3D11.D3D11CreateDevice" />
        internal static global::Windows.Win32.Foundation.HRESULT D3D11CreateDevice(global::Windows.Win32.Graphics.Dxgi.IDXGIAdapter* pAdapter, global::Windows.Win32.Graphics.Direct3D.D3D_DRIVER_TYPE DriverType, global::Windows.Win32.Foundation.HMODULE Software, global::Windows.Win32.Graphics.Direct3D11.D3D11_CREATE_DEVICE_FLAG Flags, global::System.ReadOnlySpan<global::Windows.Win32.Graphics.Direct3D.D3D_FEATURE_LEVEL> pFeatureLevels, uint SDKVersion, global::Windows.Win32.Graphics.Direct3D11.ID3D11Device** ppDevice, global::Windows.Win32.Graphics.Direct3D.D3D_FEATURE_LEVEL* pFeatureLevel, global::Windows.Win32.Graphics.Direct3D11.ID3D11DeviceContext** ppImmediateContext)
        {
            // GetPinnableReference on an empty span yields a null reference, so an empty
            // feature-level list reaches native code as a null pointer with count 0.
            fixed (global::Windows.Win32.Graphics.Direct3D.D3D_FEATURE_LEVEL* __pFeatureLevels = &pFeatureLevels.GetPinnableReference())
            {
                // The count comes from the span's length, so pointer and count stay consistent;
                // for example, a span of two feature levels passes 2.
                return D3D11CreateDevice(pAdapter, DriverType, Software, Flags, __pFeatureLevels, (uint)pFeatureLevels.Length, SDKVersion, ppDevice, pFeatureLevel, ppImmediateContext);
            }
        }

        /// <inheritdoc cref="global::Windows.Win32.Graphics.Direct3D11.D3D11_SDK_VERSION" />
        internal const uint D3D11_SDK_VERSION = 7u;

        /// <inheritdoc cref="global::Windows.Win32.Graphics.Direct3D11.CreateDirect3D11DeviceFromDXGIDevice" />
        [global::System.Runtime.InteropServices.DllImport("d3d11.dll", ExactSpelling = true)]
        [global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
        internal static extern global::Windows.Win32.Foundation.HRESULT CreateDirect3D11DeviceFromDXGIDevice(global::Windows.Win32.Graphics.Dxgi.IDXGIDevice* dxgiDevice, global::Windows.Win32.System.WinRT.IInspectable** graphicsDevice);

        /// <inheritdoc cref="global::Windows.Win32.Graphics.Dxgi.CreateDXGIFactory1" />
        [global::System.Runtime.InteropServices.DllImport("dxgi.dll", ExactSpelling = true)]
        [global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
        internal static extern global::Windows.Win32.Foundation.HRESULT CreateDXGIFactory1(global::System.Guid* riid, void** ppFactory);

        /// <inheritdoc cref="global::Windows.Win32.Graphics.Dxgi.CreateDXGIFactory1" />
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static global::Windows.Win32.Foundation.HRESULT CreateDXGIFactory1(in global::System.Guid riid, out void* ppFactory)
        {
            // Both the requested interface Guid and the output pointer slot are pinned for the
            // call; the factory pointer is written straight into `ppFactory`.
            fixed (void** ppvFactory = &ppFactory)
            fixed (global::System.Guid* priid = &riid)
            {
                return CreateDXGIFactory1(priid, ppvFactory);
            }
        }

        /// <inheritdoc cref="global::Windows.Win32.Foundation.CloseHandle" />
        [global::System.Runtime.InteropServices.DllImport("KERNEL32.dll", ExactSpelling = true, SetLastError = true)]
        [global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
        internal static extern global::Windows.Win32.Foundation.BOOL CloseHandle(global::Windows.Win32.Foundation.HANDLE hObject);

        /// <inheritdoc cref="global::Windows.Win32.Foundation.FreeLibrary" />
        [global::System.Runtime.InteropServices.DllImport("KERNEL32.dll", ExactSpelling = true, SetLastError = true)]
        [global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
        internal static extern global::Windows.Win32.Foundation.BOOL FreeLibrary(global::Windows.Win32.Foundation.HMODULE hLibModule);

        /// <inheritdoc cref="global::Windows.Win32.Foundation.INFINITE" />
        internal const uint INFINITE = 4294967295;

        /// <inheritdoc cref="global::Windows.Win32.UI.WindowsAndMessaging.GetCursorPos" />
        [global::System.Runtime.InteropServices.DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
        [global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
        internal static extern global::Windows.Win32.Foundation.BOOL GetCursorPos(global::System.Drawing.Point* lpPoint);

        /// <inheritdoc cref="global::Windows.Win32.UI.WindowsAndMessaging.GetCursorPos" />
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static global::Windows.Win32.Foundation.BOOL GetCursorPos(out global::System.Drawing.Point lpPoint)
        {
            // `System.Drawing.Point` is used as the native point struct, and the cursor position
            // is written into the caller's pinned variable. The BOOL result is returned, and with
            // SetLastError the error code is kept for the last-P/Invoke-error APIs.
            fixed (global::System.Drawing.Point* plpPoint = &lpPoint)
            {
                return GetCursorPos(plpPoint);
            }
        }
    }
}
namespace Windows.Win32
{
    /// <summary>Provides helper extension methods on <see cref="global::Windows.Win32.System.WinRT.Direct3D11.IDirect3DDxgiInterfaceAccess" />.</summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
    internal static unsafe class System_WinRT_Direct3D11_IDirect3DDxgiInterfaceAccess_Extensions
    {
        /// <inheritdoc cref="global::Windows.Win32.System.WinRT.Direct3D11.IDirect3DDxgiInterfaceAccess.GetInterface" />
        internal static global::Windows.Win32.Foundation.HRESULT GetInterface(this global::Windows.Win32.System.WinRT.Direct3D11.IDirect3DDxgiInterfaceAccess.Interface @this, in global::System.Guid iid, out void* p)
        {
            // Pins the Guid that names the wanted DXGI interface and the `out` slot that receives
            // it, then forwards to `GetInterface`.
            fixed (void** pp = &p)
            fixed (global::System.Guid* piid = &iid)
            {
                return @this.GetInterface(piid, pp);
            }
        }
    }
}

namespace Windows.Win32
{
    /// <summary>Provides helper extension methods on <see cref="global::Windows.Win32.System.WinRT.Graphics.Capture.IGraphicsCaptureItemInterop" />.</summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
    internal static unsafe class System_WinRT_Graphics_Capture_IGraphicsCaptureItemInterop_Extensions
    {
        /// <inheritdoc cref="global::Windows.Win32.System.WinRT.Graphics.Capture.IGraphicsCaptureItemInterop.CreateForWindow" />
        internal static global::Windows.Win32.Foundation.HRESULT CreateForWindow(this global::Windows.Win32.System.WinRT.Graphics.Capture.IGraphicsCaptureItemInterop.Interface @this, global::Windows.Win32.Foundation.HWND window, in global::System.Guid riid, out void* result)
        {
            // Creates a capture item for a window handle; `window` is passed by value, and only
            // the Guid and the result slot are pinned.
            fixed (void** presult = &result)
            fixed (global::System.Guid* priid = &riid)
            {
                return @this.CreateForWindow(window, priid, presult);
            }
        }

        /// <inheritdoc cref="global::Windows.Win32.System.WinRT.Graphics.Capture.IGraphicsCaptureItemInterop.CreateForMonitor" />
        internal static global::Windows.Win32.Foundation.HRESULT CreateForMonitor(this global::Windows.Win32.System.WinRT.Graphics.Capture.IGraphicsCaptureItemInterop.Interface @this, global::Windows.Win32.Graphics.Gdi.HMONITOR monitor, in global::System.Guid riid, out void* result)
        {
            // The monitor variant follows the same steps, with an HMONITOR as the capture target.
            fixed (void** presult = &result)
            fixed (global::System.Guid* priid = &riid)
            {
                return @this.CreateForMonitor(monitor, priid, presult);
            }
        }
    }
}
namespace Windows.Win32
{
    /// <summary>Provides helper extension methods on <see cref="global::Windows.Win32.System.WinRT.IInspectable" />.</summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
    internal static unsafe class System_WinRT_IInspectable_Extensions
    {
        /// <inheritdoc cref="global::Windows.Win32.System.WinRT.IInspectable.GetIids" />
        internal static global::Windows.Win32.Foundation.HRESULT GetIids(this global::Windows.Win32.System.WinRT.IInspectable.Interface @this, out uint iidCount, out global::System.Guid* iids)
        {
            // Both outputs, the count and the array pointer, are pinned; the order of the two
            // `fixed` statements does not affect the call.
            fixed (global::System.Guid** piids = &iids)
            fixed (uint* piidCount = &iidCount)
            {
                return @this.GetIids(piidCount, piids);
            }
        }

        /// <inheritdoc cref="global::Windows.Win32.System.WinRT.IInspectable.GetRuntimeClassName" />
        internal static global::Windows.Win32.Foundation.HRESULT GetRuntimeClassName(this global::Windows.Win32.System.WinRT.IInspectable.Interface @this, out global::Windows.Win32.WindowsDeleteStringSafeHandle className)
        {
            // Receives the raw class-name HSTRING before it is wrapped.
            global::Windows.Win32.System.WinRT.HSTRING __className;
            var __result_className = @this.GetRuntimeClassName(&__className);
            // Wrapping the result in an owning safe handle moves responsibility for
            // WindowsDeleteString onto the handle. This happens even when the HRESULT reports
            // failure, so callers check the result before reading the name.
            className = new global::Windows.Win32.WindowsDeleteStringSafeHandle((nint)__className, true);
            return __result_className;
        }

        /// <inheritdoc cref="global::Windows.Win32.System.WinRT.IInspectable.GetTrustLevel" />
        internal static global::Windows.Win32.Foundation.HRESULT GetTrustLevel(this global::Windows.Win32.System.WinRT.IInspectable.Interface @this, out global::Windows.Win32.System.WinRT.TrustLevel trustLevel)
        {
            // The trust level enum is written through the pinned `out` variable.
            fixed (global::Windows.Win32.System.WinRT.TrustLevel* ptrustLevel = &trustLevel)
            {
                return @this.GetTrustLevel(ptrustLevel);
            }
        }
    }
}
namespace Windows.Win32
{
    /// <summary>Represents a SafeHandle class that can be used to safely wrap HSTRING handles.</summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
    internal unsafe class WindowsDeleteStringSafeHandle : global::System.Runtime.InteropServices.SafeHandle
    {
        /// <summary>The singletone instance indicating an invalid HSTRING handle.</summary>
        private static readonly nint INVALID_HANDLE_VALUE = new global::System.IntPtr((void*)0);

        /// <summary>Initializes a new instance of the <see cref="WindowsDeleteStringSafeHandle"/> class.</summary>
        internal WindowsDeleteStringSafeHandle() : base(INVALID_HANDLE_VALUE, true)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="WindowsDeleteStringSafeHandle"/> class.</summary>
        /// <param name="preexistingHandle">An <see cref="global::System.IntPtr" /> object that represents the pre-existing handle to use.</param>
        /// <param name="ownsHandle"><see langword="true" /> to reliably release the handle during the finalization phase; <see langword="false" /> to prevent reliable release.</param>
        internal WindowsDeleteStringSafeHandle(nint preexistingHandle, bool ownsHandle = true) : base(INVALID_HANDLE_VALUE, ownsHandle)
        {
            // The base constructor starts with the zero value, and SetHandle then stores the real
            // HSTRING, so the handle field holds the caller's value.
            SetHandle(preexistingHandle);
        }

        /// <inheritdoc />
        public override bool IsInvalid
        {
            // Because this always returns false, no handle value, including zero, is treated as
            // invalid. For an owning instance ReleaseHandle therefore runs on dispose or
            // finalization whatever the stored value is.
            get => false;
        }

        /// <summary>When overridden in a derived class, executes the code required to free the handle.</summary>
        /// <returns><see langword="true" /> if the handle is released successfully; otherwise, in the event of a catastrophic failure, <see langword="false" />. In this case, it generates a releaseHandleFailed MDA Exception.</returns>
        protected override bool ReleaseHandle()
        {
            // Converts the stored `nint` back to an HSTRING and deletes it; the release counts as
            // successful only when the result is exactly S_OK.
            return global::Windows.Win32.PInvoke.WindowsDeleteString((global::Windows.Win32.System.WinRT.HSTRING)(nint)handle) == global::Windows.Win32.Foundation.HRESULT.S_OK;
        }
    }
}

namespace Windows.Win32.System.Com
{
    /// <summary>Exposes objects, methods, and events.</summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
    [global::System.Runtime.InteropServices.Guid("00000000-0000-0000-C000-000000000046")]
    internal unsafe partial struct IUnknown
    {
        /// <summary>
        /// Sitting first and alone, this pointer gives the struct the same layout as a COM object,
        /// so an `IUnknown*` can point straight at native memory whose first word is the vtable
        /// address.
        /// </summary>
        private void** lpVtbl;

        /// <inheritdoc cref="global::Windows.Win32.System.Com.IUnknown.QueryInterface(global::System.Guid*, void**)" />
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal global::Windows.Win32.Foundation.HRESULT QueryInterface(in global::System.Guid riid, out void* ppvObject)
        {
            // Convenience overload with higher resolution priority: callers pass `in Guid` and
            // `out void*`, and both are pinned before the pointer-based QueryInterface is called.
            fixed (void** pppvObject = &ppvObject)
            fixed (global::System.Guid* priid = &riid)
            {
                return QueryInterface(priid, pppvObject);
            }
        }

        /// <summary>Retrieves pointers to the supported interfaces on an object.</summary>
        internal global::Windows.Win32.Foundation.HRESULT QueryInterface<T>(out T* ppv)
            where T : unmanaged
        {
            // The requested IID is read from the Guid attribute on `T`, so `T` must be an
            // interface struct that carries the correct attribute, or the query asks for the wrong
            // interface.
            global::System.Guid __querytoiid = typeof(T).GUID;
            void* __query_ppv;
            var result = QueryInterface(&__querytoiid, &__query_ppv);
            // The result pointer is cast only on success, so the typed output never reflects a
            // failed query.
            if (result.Succeeded)
            {
                ppv = (T*)__query_ppv;
            }
            else
            {
                // On failure the output is set to null, so callers never receive whatever the
                // native side left in the slot.
                ppv = null;
            }

            return result;
        }

        /// <inheritdoc cref="IID_Guid" />
        internal static readonly global::System.Guid IID_Guid = new global::System.Guid(0x00000000, (ushort)0x0000, (ushort)0x0000, 0xC0, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00, 0x46);
        /// <summary>
        /// The fields mirror the native vtable slots in order: QueryInterface, AddRef, Release.
        /// Reordering or inserting a field would make calls land in the wrong slot.
        /// </summary>
        internal struct Vtbl
        {
            /// <summary>
            /// Stdcall unmanaged function pointers: the object pointer comes first, then the IID
            /// and the output slot, and the HRESULT is returned.
            /// </summary>
            internal delegate* unmanaged[Stdcall]<IUnknown*, global::System.Guid*, void**, global::Windows.Win32.Foundation.HRESULT> QueryInterface_1;
            internal delegate* unmanaged[Stdcall]<IUnknown*, uint> AddRef_2;
            internal delegate* unmanaged[Stdcall]<IUnknown*, uint> Release_3;
        }
    }
}
namespace Windows.Win32.System.WinRT
{
    /// <inheritdoc cref="global::Windows.Win32.System.WinRT.HSTRING" />
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
    [global::System.Diagnostics.DebuggerDisplay("{Value}")]
    internal readonly unsafe struct HSTRING : global::System.IEquatable<global::Windows.Win32.System.WinRT.HSTRING>
    {
        /// <summary>
        /// The only field, so the struct is exactly pointer-sized and can be passed wherever native
        /// code expects an HSTRING.
        /// </summary>
        internal readonly void* Value;

        /// <summary>Initializes a new instance of the <see cref="HSTRING" /> struct.</summary>
        /// <param name="value">The pointer value.</param>
        internal HSTRING(void* value)
        {
            Value = value;
        }

        /// <summary>Initializes a new instance of the <see cref="HSTRING" /> struct.</summary>
        /// <param name="value">The pointer value.</param>
        internal HSTRING(nint value) : this((void*)value)
        {
        }

        /// <summary>Gets a value representing a <see langword="null" /> pointer value.</summary>
        internal static global::Windows.Win32.System.WinRT.HSTRING Null
        {
            get => default;
        }

        /// <summary>Gets a value indicating whether the current pointer is <see langword="null" />.</summary>
        internal bool IsNull
        {
            // Null means the raw pointer is zero; the `Null` property above yields that same
            // default value.
            get => (nuint)Value == 0;
        }

        /// <summary>Gets a value indicating whether two <see cref="HSTRING" /> values are the same.</summary>
        /// <param name="left">The first value.</param>
        /// <param name="right">The second value.</param>
        /// <returns><see langword="true" /> if <paramref name="left" /> and <paramref name="right" /> are the same; otherwise, <see langword="false" />.</returns>
        public static bool operator ==(global::Windows.Win32.System.WinRT.HSTRING left, global::Windows.Win32.System.WinRT.HSTRING right)
        {
            // Equality compares the raw addresses only, not string contents; two distinct HSTRINGs
            // holding equal text compare unequal.
            return (nint)left.Value == (nint)right.Value;
        }

        /// <summary>Gets a value indicating whether two <see cref="HSTRING" /> values are different.</summary>
        /// <param name="left">The first value.</param>
        /// <param name="right">The second value.</param>
        /// <returns><see langword="true" /> if <paramref name="left" /> and <paramref name="right" /> are different; otherwise, <see langword="false" />.</returns>
        public static bool operator !=(global::Windows.Win32.System.WinRT.HSTRING left, global::Windows.Win32.System.WinRT.HSTRING right)
        {
            return !(left == right);
        }

        /// <inheritdoc />
        public bool Equals(global::Windows.Win32.System.WinRT.HSTRING other)
        {
            return (nint)Value == (nint)other.Value;
        }

        /// <inheritdoc />
        public override bool Equals(object? obj)
        {
            return obj is global::Windows.Win32.System.WinRT.HSTRING value && Equals(value);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // The pointer is truncated to `int`, so on 64-bit only the low 32 bits feed the hash;
            // equal handles still hash equally.
            return (int)Value;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // Formats the pointer in lowercase hex with a "0x" prefix, for example address 0x1A2B
            // becomes "0x1a2b".
            return $"0x{(nuint)Value:x}";
        }

        /// <summary>Returns the value.</summary>
        /// <param name="value">The value.</param>
        public static implicit operator void*(global::Windows.Win32.System.WinRT.HSTRING value)
        {
            // Implicit to `void*` so an HSTRING can go straight into pointer-based calls; the
            // reverse direction below is explicit.
            return value.Value;
        }

        /// <summary>Returns the value.</summary>
        /// <param name="value">The value.</param>
        public static explicit operator global::Windows.Win32.System.WinRT.HSTRING(void* value)
        {
            // Explicit conversion from a raw pointer; no check is done that the pointer really is
            // an HSTRING.
            return new global::Windows.Win32.System.WinRT.HSTRING(value);
        }

        /// <summary>Returns the value.</summary>
        /// <param name="value">The value.</param>
        public static implicit operator nint(global::Windows.Win32.System.WinRT.HSTRING value)
        {
            return new global::System.IntPtr(value.Value);
        }

        /// <summary>Returns the value.</summary>
        /// <param name="value">The value.</param>
        public static explicit operator global::Windows.Win32.System.WinRT.HSTRING(nint value)
        {
            // Converts through IntPtr to a pointer, the path used when a SafeHandle's `nint` value
            // becomes an HSTRING.
            return new global::Windows.Win32.System.WinRT.HSTRING(((global::System.IntPtr)value).ToPointer());
        }

        /// <summary>Returns the value.</summary>
        /// <param name="value">The value.</param>
        public static explicit operator global::Windows.Win32.System.WinRT.HSTRING(nuint value)
        {
            // The unsigned variant does the same reinterpretation from a `nuint` value.
            return new global::Windows.Win32.System.WinRT.HSTRING(((global::System.UIntPtr)value).ToPointer());
        }
    }
}

namespace Windows.Win32.System.WinRT
{
    /// <summary>The base WinRT interface.</summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
    [global::System.Runtime.InteropServices.Guid("AF86E2E0-B12D-4C6A-9C5A-D7AA65101E90")]
    internal unsafe partial struct IInspectable
    {
        /// <summary>
        /// The leading vtable pointer again gives the struct the native object layout; the Vtbl
        /// struct below describes the table it points to.
        /// </summary>
        private void** lpVtbl;

        /// <inheritdoc cref="global::Windows.Win32.System.Com.IUnknown.QueryInterface(global::System.Guid*, void**)" />
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal global::Windows.Win32.Foundation.HRESULT QueryInterface(in global::System.Guid riid, out void* ppvObject)
        {
            // Pins the IID and the output slot and forwards to the pointer-based QueryInterface,
            // returning its HRESULT.
            fixed (void** pppvObject = &ppvObject)
            fixed (global::System.Guid* priid = &riid)
            {
                return QueryInterface(priid, pppvObject);
            }
        }

        /// <inheritdoc cref="global::Windows.Win32.System.WinRT.IInspectable.GetIids(uint*, global::System.Guid**)" />
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal global::Windows.Win32.Foundation.HRESULT GetIids(out uint iidCount, out global::System.Guid* iids)
        {
            // Both outputs are written by native code through the pinned addresses: the number of
            // IIDs and a pointer to their array.
            fixed (global::System.Guid** piids = &iids)
            fixed (uint* piidCount = &iidCount)
            {
                return GetIids(piidCount, piids);
            }
        }

        /// <inheritdoc cref="global::Windows.Win32.System.WinRT.IInspectable.GetRuntimeClassName(HSTRING*)" />
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal global::Windows.Win32.Foundation.HRESULT GetRuntimeClassName(out global::Windows.Win32.WindowsDeleteStringSafeHandle className)
        {
            // Temporary slot for the class-name HSTRING before it is handed to an owning safe
            // handle.
            global::Windows.Win32.System.WinRT.HSTRING __className;
            var __result_className = GetRuntimeClassName(&__className);
            // The handle is created regardless of the HRESULT, and it owns the string, so
            // disposing it deletes what was stored.
            className = new global::Windows.Win32.WindowsDeleteStringSafeHandle((nint)__className, true);
            return __result_className;
        }

        /// <inheritdoc cref="global::Windows.Win32.System.WinRT.IInspectable.GetTrustLevel(TrustLevel*)" />
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal global::Windows.Win32.Foundation.HRESULT GetTrustLevel(out global::Windows.Win32.System.WinRT.TrustLevel trustLevel)
        {
            // The trust level is written through the pinned `out` variable, and the HRESULT is
            // passed back.
            fixed (global::Windows.Win32.System.WinRT.TrustLevel* ptrustLevel = &trustLevel)
            {
                return GetTrustLevel(ptrustLevel);
            }
        }

        /// <summary>Retrieves pointers to the supported interfaces on an object.</summary>
        internal global::Windows.Win32.Foundation.HRESULT QueryInterface<T>(out T* ppv)
            where T : unmanaged
        {
            // The IID comes from `T`'s Guid attribute, the same lookup that IUnknown's generic
            // overload uses.
            global::System.Guid __querytoiid = typeof(T).GUID;
            void* __query_ppv;
            var result = QueryInterface(&__querytoiid, &__query_ppv);
            // Only a successful query produces a typed pointer; otherwise the output is cleared to
            // null below.
            if (result.Succeeded)
            {
                ppv = (T*)__query_ppv;
            }
            else
            {
                ppv = null;
            }

            return result;
        }

        /// <inheritdoc cref="IID_Guid" />
        internal static readonly global::System.Guid IID_Guid = new global::System.Guid(0xAF86E2E0, (ushort)0xB12D, (ushort)0x4C6A, 0x9C, (byte)0x5A, (byte)0xD7, (byte)0xAA, (byte)0x65, (byte)0x10, (byte)0x1E, 0x90);
        /// <summary>
        /// With ComImport and InterfaceIsIUnknown, the runtime maps these three methods to the
        /// vtable slots after IUnknown's three, so their declared order must match slots 4 to 6.
        /// </summary>
        [global::System.Runtime.InteropServices.ComImport]
        [global::System.Runtime.InteropServices.Guid("AF86E2E0-B12D-4C6A-9C5A-D7AA65101E90")]
        [global::System.Runtime.InteropServices.InterfaceType(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
        internal interface Interface
        {
            /// <summary>
            /// PreserveSig makes the HRESULT the return value instead of being turned into an
            /// exception, so failures reach the caller as codes.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            unsafe global::Windows.Win32.Foundation.HRESULT GetIids(uint* iidCount, global::System.Guid** iids);

            /// <summary>
            /// Receives the class name through an HSTRING pointer; the caller owns that string
            /// afterwards and must delete it.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            unsafe global::Windows.Win32.Foundation.HRESULT GetRuntimeClassName(global::Windows.Win32.System.WinRT.HSTRING* className);

            /// <summary>
            /// Returns the trust level through a pointer, with the HRESULT as the return value.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
            unsafe global::Windows.Win32.Foundation.HRESULT GetTrustLevel(global::Windows.Win32.System.WinRT.TrustLevel* trustLevel);
        }

        /// <summary>
        /// The slot order extends IUnknown's three entries with GetIids, GetRuntimeClassName and
        /// GetTrustLevel, matching the Interface declaration above.
        /// </summary>
        internal struct Vtbl
        {
            /// <summary>
            /// The first three entries have the same signatures as IUnknown's, except that the
            /// object pointer is typed as IInspectable.
            /// </summary>
            internal delegate* unmanaged[Stdcall]<IInspectable*, global::System.Guid*, void**, global::Windows.Win32.Foundation.HRESULT> QueryInterface_1;
            internal delegate* unmanaged[Stdcall]<IInspectable*, uint> AddRef_2;
            internal delegate* unmanaged[Stdcall]<IInspectable*, uint> Release_3;
            /// <summary>
            /// Slot 4 writes the IID count and the array pointer through two output pointers.
            /// </summary>
            internal delegate* unmanaged[Stdcall]<IInspectable*, uint*, global::System.Guid**, global::Windows.Win32.Foundation.HRESULT> GetIids_4;
            internal delegate* unmanaged[Stdcall]<IInspectable*, global::Windows.Win32.System.WinRT.HSTRING*, global::Windows.Win32.Foundation.HRESULT> GetRuntimeClassName_5;
            internal delegate* unmanaged[Stdcall]<IInspectable*, global::Windows.Win32.System.WinRT.TrustLevel*, global::Windows.Win32.Foundation.HRESULT> GetTrustLevel_6;
        }
    }
}
