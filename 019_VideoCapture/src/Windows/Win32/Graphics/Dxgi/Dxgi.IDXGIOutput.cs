/*
 * Lets callers use the IDXGIOutput struct's native methods with C# in, out and ref arguments
 * instead of raw pointers. Each overload pins its managed arguments with fixed so the garbage
 * collector cannot move them during the native call. It then passes the pinned addresses to the
 * pointer-taking method of the same name and returns that HRESULT unchanged. The generic
 * QueryInterface instead works out the interface id from its type argument and returns a typed
 * pointer.
 */
using Windows.Win32.Foundation;
using Windows.Win32.System.Com;

namespace Windows.Win32.Graphics.Dxgi;

internal unsafe partial struct IDXGIOutput
{
    /// <summary>
    /// The in Guid is pinned and passed by address, not copied. The out slot only holds a usable
    /// interface pointer when the returned HRESULT succeeds.
    /// </summary>
    internal HRESULT QueryInterface(in global::System.Guid riid, out void* ppvObject)
    {
        fixed (void** ppvObjectLocal = &ppvObject)
        fixed (global::System.Guid* riidLocal = &riid)
        {
            return QueryInterface(riidLocal, ppvObjectLocal);
        }
    }

    internal HRESULT SetPrivateData(in global::System.Guid Name, uint DataSize, void* pData)
    {
        fixed (global::System.Guid* NameLocal = &Name)
        {
            return SetPrivateData(NameLocal, DataSize, pData);
        }
    }

    internal HRESULT SetPrivateDataInterface(in global::System.Guid Name, IUnknown* pUnknown)
    {
        fixed (global::System.Guid* NameLocal = &Name)
        {
            return SetPrivateDataInterface(NameLocal, pUnknown);
        }
    }

    /// <summary>
    /// Because pDataSize is a ref, the native side can read the size the caller passes in and
    /// overwrite it. The pData buffer is already a raw pointer, so it is passed through unpinned.
    /// </summary>
    internal HRESULT GetPrivateData(in global::System.Guid Name, ref uint pDataSize, void* pData)
    {
        fixed (uint* pDataSizeLocal = &pDataSize)
        fixed (global::System.Guid* NameLocal = &Name)
        {
            return GetPrivateData(NameLocal, pDataSizeLocal, pData);
        }
    }

    internal HRESULT GetParent(in global::System.Guid riid, out void* ppParent)
    {
        fixed (void** ppParentLocal = &ppParent)
        fixed (global::System.Guid* riidLocal = &riid)
        {
            return GetParent(riidLocal, ppParentLocal);
        }
    }

    internal HRESULT GetDesc(out DXGI_OUTPUT_DESC pDesc)
    {
        fixed (DXGI_OUTPUT_DESC* pDescLocal = &pDesc)
        {
            return GetDesc(pDescLocal);
        }
    }

    /// <summary>
    /// pNumModes is read and written through the pinned ref. pDesc may be null, since Interface
    /// marks it Optional.
    /// </summary>
    internal HRESULT GetDisplayModeList(global::Windows.Win32.Graphics.Dxgi.Common.DXGI_FORMAT EnumFormat, DXGI_ENUM_MODES Flags, ref uint pNumModes, global::Windows.Win32.Graphics.Dxgi.Common.DXGI_MODE_DESC* pDesc)
    {
        fixed (uint* pNumModesLocal = &pNumModes)
        {
            return GetDisplayModeList(EnumFormat, Flags, pNumModesLocal, pDesc);
        }
    }

    /// <summary>
    /// Both mode structs are pinned for the call: one is read as the request and the other receives
    /// the match. pConcernedDevice is forwarded as given and is Optional per Interface.
    /// </summary>
    internal HRESULT FindClosestMatchingMode(in global::Windows.Win32.Graphics.Dxgi.Common.DXGI_MODE_DESC pModeToMatch, out global::Windows.Win32.Graphics.Dxgi.Common.DXGI_MODE_DESC pClosestMatch, IUnknown* pConcernedDevice)
    {
        fixed (global::Windows.Win32.Graphics.Dxgi.Common.DXGI_MODE_DESC* pClosestMatchLocal = &pClosestMatch)
        fixed (global::Windows.Win32.Graphics.Dxgi.Common.DXGI_MODE_DESC* pModeToMatchLocal = &pModeToMatch)
        {
            return FindClosestMatchingMode(pModeToMatchLocal, pClosestMatchLocal, pConcernedDevice);
        }
    }

    internal HRESULT GetGammaControlCapabilities(out global::Windows.Win32.Graphics.Dxgi.Common.DXGI_GAMMA_CONTROL_CAPABILITIES pGammaCaps)
    {
        fixed (global::Windows.Win32.Graphics.Dxgi.Common.DXGI_GAMMA_CONTROL_CAPABILITIES* pGammaCapsLocal = &pGammaCaps)
        {
            return GetGammaControlCapabilities(pGammaCapsLocal);
        }
    }

    /// <summary>
    /// The gamma table struct is passed by address under fixed rather than copied for the call.
    /// </summary>
    internal HRESULT SetGammaControl(in global::Windows.Win32.Graphics.Dxgi.Common.DXGI_GAMMA_CONTROL pArray)
    {
        fixed (global::Windows.Win32.Graphics.Dxgi.Common.DXGI_GAMMA_CONTROL* pArrayLocal = &pArray)
        {
            return SetGammaControl(pArrayLocal);
        }
    }

    internal HRESULT GetGammaControl(out global::Windows.Win32.Graphics.Dxgi.Common.DXGI_GAMMA_CONTROL pArray)
    {
        fixed (global::Windows.Win32.Graphics.Dxgi.Common.DXGI_GAMMA_CONTROL* pArrayLocal = &pArray)
        {
            return GetGammaControl(pArrayLocal);
        }
    }

    internal HRESULT GetFrameStatistics(out DXGI_FRAME_STATISTICS pStats)
    {
        fixed (DXGI_FRAME_STATISTICS* pStatsLocal = &pStats)
        {
            return GetFrameStatistics(pStatsLocal);
        }
    }

    /// <summary>
    /// Works for any unmanaged T whose type carries a Guid attribute. For example,
    /// QueryInterface&lt;IDXGIOutput&gt; reads the attribute that also defines IID_Guid.
    /// </summary>
    internal HRESULT QueryInterface<T>(out T* ppv)
        where T : unmanaged
    {
        // riid and ppvLocal are stack locals, so taking their addresses needs no fixed.
        var riid = typeof(T).GUID;
        void* ppvLocal;
        HRESULT __result = QueryInterface(&riid, &ppvLocal);
        if (__result.Succeeded)
        {
            ppv = (T*)ppvLocal;
        }
        else
        {
            // On failure ppv is set to null explicitly, so a caller that skips the HRESULT check
            // gets null rather than whatever the native side left in ppvLocal.
            ppv = null;
        }

        return __result;
    }
}
