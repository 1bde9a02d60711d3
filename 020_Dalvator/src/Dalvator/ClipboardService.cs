using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Threading;
using AudioVideoCore;
using Common;
using Microsoft.Extensions.Logging;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Gdi;
using Windows.Win32.System.Memory;
using Windows.Win32.System.Ole;
using Windows.Win32.UI.Shell;
using Windows.Win32.UI.WindowsAndMessaging;
using HWND = Windows.Win32.Foundation.HWND;

namespace Dalvator;

public partial class ClipboardService
{
    private readonly Dispatcher dispatcher;
    private readonly ILogger logger;
    private readonly System.Windows.Interop.HwndSource clipboardOwnerSource;

    public ClipboardService(Dispatcher dispatcher, ILogger<ClipboardService> logger)
    {
        this.dispatcher = dispatcher;
        this.logger = logger;

        // The owner window is created on the dispatcher thread, because clipboard calls later run
        // there with its handle.
        clipboardOwnerSource = dispatcher.InvokeIfRequired(CreateClipboardOwnerSource);
    }

    public void SetText(string text)
    {
        if (text == null) throw new ArgumentNullException(nameof(text));

        try
        {
            // The global memory is filled before switching to the dispatcher, so the clipboard
            // stays open only for the swap.
            using var memory = CreateUnicodeTextMemory(text);

            dispatcher.InvokeIfRequired(() =>
            {
                using (new OpenClipboardScope((HWND)clipboardOwnerSource.Handle)) // InvokeIfRequired will run the action in a windows message loop, so to set the clipboard we have to open it as the owner (preferably from a hidden window)
                {
                    SetClipboardData(CLIPBOARD_FORMAT.CF_UNICODETEXT, memory);
                    // After a successful SetClipboardData the system owns the handle, so disposing
                    // the wrapper must no longer free it.
                    memory.TransferOwnership();
                }
            });
        }
        catch (Exception e)
        {
            throw new ClipboardException("Failed to copy text to the clipboard.", e);
        }
    }

    public void SetImage(RawImage image)
    {
        if (image == null) throw new ArgumentNullException(nameof(image));
        // Only the 32-bit BGRX and BGRA layouts are accepted as a DIB payload.
        if (!image.Format.PixelFormat.In(PixelFormat.BGRX, PixelFormat.BGRA)) throw new ArgumentException($"Unsupported pixel format {image.Format.PixelFormat}.", nameof(image));

        try
        {
            using var memory = CreateDibMemory(image);

            dispatcher.InvokeIfRequired(() =>
            {
                using (new OpenClipboardScope((HWND)clipboardOwnerSource.Handle)) // InvokeIfRequired will run the action in a windows message loop, so to set the clipboard we have to open it as the owner (preferably from a hidden window)
                {          
                    SetClipboardData(CLIPBOARD_FORMAT.CF_DIB, memory);
                    memory.TransferOwnership();
                }
            });
        }
        catch (Exception e)
        {
            throw new ClipboardException("Failed to copy image to the clipboard.", e);
        }
    }

    public void SetFile(string path)
    {
        if (path == null) throw new ArgumentNullException(nameof(path));

        try
        {
            // The drop list needs an absolute path; relative paths are resolved against the
            // current directory.
            path = Path.GetFullPath(path);

            using var memory = CreateHDropMemory(path);

            dispatcher.InvokeIfRequired(() =>
            {
                using (new OpenClipboardScope((HWND)clipboardOwnerSource.Handle)) // InvokeIfRequired will run the action in a windows message loop, so to set the clipboard we have to open it as the owner (preferably from a hidden window)
                {
                    SetClipboardData(CLIPBOARD_FORMAT.CF_HDROP, memory);
                    memory.TransferOwnership();
                }
            });
        }
        catch (Exception e)
        {
            throw new ClipboardException("Failed to copy file to the clipboard.", e);
        }
    }

    private static System.Windows.Interop.HwndSource CreateClipboardOwnerSource()
    {
        try
        {
            var hwndSourceParams = new System.Windows.Interop.HwndSourceParameters("Skrinshoter.ClipboardOwner")
            {
                // Documented as "one of the HWND_* values": it makes the window message-only
                ParentWindow = (IntPtr)HWND.HWND_MESSAGE,
                WindowStyle = unchecked((int)WINDOW_STYLE.WS_POPUP),
                Width = 0,
                Height = 0
            };
            var source = new System.Windows.Interop.HwndSource(hwndSourceParams);

            // A zero handle would make OpenClipboard take no owner, so it is treated as a failure.
            if (source.Handle == IntPtr.Zero)
            {
                source.Dispose();
                throw new InvalidOperationException("HwndSource.Handle is zero.");
            }

            return source;
        }
        catch (Exception e)
        {
            throw new ClipboardException("Failed to create clipboard owner source.", e);
        }
    }

    private unsafe MoveableGlobalMemory CreateUnicodeTextMemory(string text)
    {
        // Example: "ab" needs (2 + 1) * 2 = 6 bytes; checked arithmetic throws on overflow instead
        // of allocating too little.
        var utf16ByteCount = checked((nuint)((text.Length + 1) * sizeof(char))); // Tail is for L'\0'
        var memory = new MoveableGlobalMemory(utf16ByteCount);

        try
        {
            using var globalLock = memory.Lock();
            var destination = (char*)globalLock.Pointer;

            fixed (char* source = text)
            {
                var length = (long)text.Length * sizeof(char);
                // Copies only the text bytes; the terminator is written separately below.
                Buffer.MemoryCopy(source, destination, (long)utf16ByteCount, length);
            }
            destination[text.Length] = '\0';

            // On success the caller owns the memory; on any failure it is freed here before
            // rethrowing.
            return memory;
        }
        catch
        {
            memory.Dispose();
            throw;
        }
    }

    private unsafe void SetClipboardData(CLIPBOARD_FORMAT format, MoveableGlobalMemory memory)
    {
        // In case of success, system "owns the object represented by the hMem parameter"
        // see https://learn.microsoft.com/en-us/windows/win32/api/winuser/nf-winuser-setclipboarddata
        var result = PInvoke.SetClipboardData((uint)format, (HANDLE)memory.Handle.Value);
        // On failure the handle stays with the wrapper, which then frees it on dispose.
        if (result.IsNull) throw new WinApiException($"{nameof(SetClipboardData)}({format})", new Win32Exception());
    }

    /// <summary>
    /// Owns a movable global block until ownership passes to the clipboard; dispose frees it only
    /// while still owned and is idempotent.
    /// </summary>
    private sealed class MoveableGlobalMemory : IDisposable
    {
        private bool ownershipTransferred;

        public HGLOBAL Handle { get; private set; }

        public MoveableGlobalMemory(nuint bytes)
        {
            // If the function succeeds, the return value is a handle to the newly allocated memory object
            // see https://learn.microsoft.com/en-us/windows/win32/api/winbase/nf-winbase-globalalloc
            Handle = PInvoke.GlobalAlloc(GLOBAL_ALLOC_FLAGS.GMEM_MOVEABLE, bytes);
            if (Handle.IsNull) throw new WinApiException($"{nameof(PInvoke.GlobalAlloc)}({nameof(GLOBAL_ALLOC_FLAGS.GMEM_MOVEABLE)}, {bytes})", new Win32Exception());
        }

        public void TransferOwnership()
        {
            ownershipTransferred = true;
        }

        public GlobalLockScope Lock()
        {
            return new GlobalLockScope(Handle);
        }

        public void Dispose()
        {
            if (Handle.IsNull) return;
            if (!ownershipTransferred) PInvoke.GlobalFree(Handle); // If the function succeeds, the return value is zero
            Handle = default;
        }
    }

    /// <summary>
    /// Keeps a block locked for the scope's lifetime; Pointer is valid only until Dispose.
    /// </summary>
    private sealed class GlobalLockScope : IDisposable
    {
        private HGLOBAL handle;

        public unsafe void* Pointer { get; private set; }

        public unsafe GlobalLockScope(HGLOBAL handle)
        {
            if (handle.IsNull) throw new ArgumentNullException(nameof(handle));

            this.handle = handle;

            // If the function succeeds, the return value is a pointer to the first byte of the memory block,
            // and if the function fails, the return value is NULL.
            // see https://learn.microsoft.com/en-us/windows/win32/api/winbase/nf-winbase-globallock
            Pointer = PInvoke.GlobalLock(handle);
            if (Pointer == null) throw new WinApiException($"{nameof(PInvoke.GlobalLock)}()", new Win32Exception());
        }

        public unsafe void Dispose()
        {
            if (handle.IsNull) return;

            // A nonzero value indicates that the lock count was decremented, but the object is still locked.
            // A zero value indicates that the object is unlocked. If the function fails, the return value is zero.
            // Because a zero value can indicate success or failure, an application must clear the last error
            // information by calling SetLastError with 0 before calling GlobalUnlock. Failure is indicated
            // when the return value is zero and GetLastError returns a value other than NO_ERROR.
            // see https://learn.microsoft.com/en-us/windows/win32/api/winbase/nf-winbase-globalunlock
            // In our case 0 (unlocked) value means success as well
            PInvoke.GlobalUnlock(handle);
            handle = default;
            Pointer = null;
        }
    }

    /// <summary>
    /// Opens and empties the clipboard for the lifetime of the scope and closes it on dispose,
    /// including when emptying fails.
    /// </summary>
    private sealed class OpenClipboardScope : IDisposable
    {
        private const int StartDelayMs = 5;
        private const int MaxDelayMs = 100;
        private const int TimeoutMs = 1000;

        public OpenClipboardScope(HWND owner)
        {
            if (owner.IsNull) throw new ArgumentNullException(nameof(owner));

            OpenClipboard(owner);
            try
            {
                // If the function succeeds, the return value is nonzero
                var emptied = PInvoke.EmptyClipboard();
                if (!emptied) throw new WinApiException($"{nameof(PInvoke.EmptyClipboard)}()", new Win32Exception());
            }
            catch
            {
                // The clipboard is already open here, so it must be closed before the exception
                // leaves the constructor.
                Dispose();
                throw;
            }
        }

        private static void OpenClipboard(HWND owner)
        {
            var opened = PInvoke.OpenClipboard(owner);
            if (opened) return;

            // Another process may hold the clipboard briefly, so the open is retried for about one
            // second.
            var stopWatch = Stopwatch.StartNew();
            var delayMs = StartDelayMs;
            while (stopWatch.ElapsedMilliseconds < TimeoutMs)
            {
                Thread.Sleep(delayMs);

                opened = PInvoke.OpenClipboard(owner);
                if (opened) return;

                // Delay doubles 5, 10, 20, 40, 80, then stays capped at 100 ms.
                if (delayMs < MaxDelayMs) delayMs = Math.Min(MaxDelayMs, delayMs * 2);
            }

            // Captured before the holder lookup so that later calls do not overwrite the last
            // error.
            var error = new Win32Exception();
            var holder = GetClipboardHolder();
            throw new WinApiException($"{nameof(PInvoke.OpenClipboard)}() failed. Holder=\"{holder}\".", error);
        }

        /// <summary>
        /// Names the process holding the clipboard for the error message; any failure gives a
        /// placeholder, never an exception.
        /// </summary>
        private static unsafe string GetClipboardHolder()
        {
            try
            {
                var holder = PInvoke.GetOpenClipboardWindow();
                if (holder.IsNull) return "<none>";

                // The return value is the thread identifier of the window that created the window.
                // In case of failure it is also 0
                // see https://learn.microsoft.com/en-us/windows/win32/api/winuser/nf-winuser-getwindowthreadprocessid
                uint processId = 0;
                PInvoke.GetWindowThreadProcessId(holder, &processId);
                if (processId == 0u) return "<unknown>";

                return Process.GetProcessById((int)processId).ProcessName;
            }
            catch
            {
                return "<unknown>";
            }
        }

        public void Dispose()
        {
            PInvoke.CloseClipboard();
        }
    }
}

public sealed class ClipboardException : Exception
{
    public ClipboardException(string message, Exception innerException = null) : base(message, innerException)
    {
    }
}
