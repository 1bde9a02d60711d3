/*
 * Initializes the Windows Runtime on the current thread for this object's lifetime, and undoes it
 * on dispose only if RoInitialize succeeded.
 */
using Common;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.System.WinRT;

namespace ScreenCaptureWgc;

internal sealed class WinRtInitScope : BaseDisposable
{
    readonly bool needUninit;

    /// <summary>
    /// STA threads get single-threaded initialization; any other apartment state gets
    /// multithreaded.
    /// </summary>
    public WinRtInitScope() :
        this(Thread.CurrentThread.GetApartmentState() switch
        {
            ApartmentState.STA => RO_INIT_TYPE.RO_INIT_SINGLETHREADED,
            _ => RO_INIT_TYPE.RO_INIT_MULTITHREADED
        })
    {
    }

    public WinRtInitScope(RO_INIT_TYPE initType)
    {
        var hr = PInvoke.RoInitialize(initType);
        // S_FALSE means the thread was already initialized; it still needs a matching
        // RoUninitialize.
        if (hr == HRESULT.S_OK || hr == HRESULT.S_FALSE)
        {
            this.needUninit = true;
        }
        else if (hr == HRESULT.RPC_E_CHANGED_MODE)
        {
            // The thread already runs in another apartment mode, so there is nothing to undo.
            this.needUninit = false;
        }
        else
        {
            hr.ThrowOnFailure($"RoInitialize({initType})");
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (this.needUninit)
        {
            PInvoke.RoUninitialize();
        }
    }
}
