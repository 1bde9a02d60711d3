/*
 * Declares the native GDI, USER and kernel entry points used for screen capture, each loaded only
 * from the system directory and bound by its exact name. The raw overloads take typed handle
 * structs. The overloads marked with priority 1 work with SafeHandles instead: they either add a
 * reference to a SafeHandle argument for the length of the native call and release it afterwards,
 * or wrap a returned handle in DeleteObjectSafeHandle.
 */
namespace Windows.Win32 {
    
    
    /// <summary>
    ///  Contains all the P/Invoke methods available for the specified library.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
    internal static class PInvoke {
        
        /// <summary>
        /// Returns a memory DC whose initially selected bitmap is 1×1 monochrome; it must be freed
        /// with DeleteDC.
        /// </summary>
        [global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
        [global::System.Runtime.InteropServices.DllImport("GDI32.dll", ExactSpelling = true)]
        internal static extern global::Windows.Win32.Graphics.Gdi.HDC CreateCompatibleDC(global::Windows.Win32.Graphics.Gdi.HDC hdc);
        
        /// <summary>
        /// Frees a DC from CreateCompatibleDC; screen DCs obtained from GetDC use ReleaseDC
        /// instead.
        /// </summary>
        [global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
        [global::System.Runtime.InteropServices.DllImport("GDI32.dll", ExactSpelling = true)]
        internal static extern global::Windows.Win32.Foundation.BOOL DeleteDC(global::Windows.Win32.Graphics.Gdi.HDC hdc);
        
        /// <summary>
        /// Fails for a bitmap still selected into a DC, which is why the capturer restores the old
        /// selection first.
        /// </summary>
        [global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
        [global::System.Runtime.InteropServices.DllImport("GDI32.dll", ExactSpelling = true)]
        internal static extern global::Windows.Win32.Foundation.BOOL DeleteObject(global::Windows.Win32.Graphics.Gdi.HGDIOBJ ho);
        
        /// <summary>
        /// Returns a null handle on failure; pass the screen DC to get a colour bitmap.
        /// </summary>
        [global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
        [global::System.Runtime.InteropServices.DllImport("GDI32.dll", ExactSpelling = true)]
        internal static extern global::Windows.Win32.Graphics.Gdi.HBITMAP CreateCompatibleBitmap(global::Windows.Win32.Graphics.Gdi.HDC hdc, int cx, int cy);

        /// <summary>
        /// Returns the bitmap wrapped in a DeleteObjectSafeHandle instead of a raw HBITMAP; a
        /// failed call still produces a wrapper, around a zero handle.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static DeleteObjectSafeHandle CreateCompatibleBitmap_SafeHandle(global::Windows.Win32.Graphics.Gdi.HDC hdc, int cx, int cy)
            => new DeleteObjectSafeHandle((nint)global::Windows.Win32.PInvoke.CreateCompatibleBitmap(hdc, cx, cy), true);
        
        /// <summary>
        /// Returns the previously selected object, or null on failure; that old object has to be
        /// selected back before the new one is read or deleted.
        /// </summary>
        [global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
        [global::System.Runtime.InteropServices.DllImport("GDI32.dll", ExactSpelling = true)]
        internal static extern global::Windows.Win32.Graphics.Gdi.HGDIOBJ SelectObject(global::Windows.Win32.Graphics.Gdi.HDC hdc, global::Windows.Win32.Graphics.Gdi.HGDIOBJ h);

        /// <summary>
        /// Priority 1 makes the compiler prefer this overload whenever both SelectObject overloads
        /// are applicable.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static DeleteObjectSafeHandle SelectObject(global::Windows.Win32.Graphics.Gdi.HDC hdc, global::System.Runtime.InteropServices.SafeHandle h)
        {
            bool hAddRef = false;
            try
            {
                global::Windows.Win32.Graphics.Gdi.HGDIOBJ __h_local;
                if (h is not null)
                {
                    // The added reference keeps the handle from being closed by another thread
                    // while native code uses it; hAddRef records whether it took effect.
                    h.DangerousAddRef(ref hAddRef);
                    __h_local = (global::Windows.Win32.Graphics.Gdi.HGDIOBJ)h.DangerousGetHandle();
                }
                else
                {
                    throw new global::System.ArgumentNullException(nameof(h));
                }
                // The previous selection comes back wrapped in a DeleteObjectSafeHandle rather
                // than as an HGDIOBJ.
                return new DeleteObjectSafeHandle((nint)global::Windows.Win32.PInvoke.SelectObject(hdc, __h_local), true);
            }
            finally
            {
                // Released only when the reference was actually added, including when the native
                // call or the wrapping throws.
                if (hAddRef)
                    h.DangerousRelease();
            }
        }
        
        /// <summary>
        /// SetLastError makes the runtime save the error code after the call, and new
        /// Win32Exception() in the capturer then reads that code.
        /// </summary>
        [global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
        [global::System.Runtime.InteropServices.DllImport("GDI32.dll", ExactSpelling = true, SetLastError = true)]
        internal static extern global::Windows.Win32.Foundation.BOOL BitBlt(global::Windows.Win32.Graphics.Gdi.HDC hdc, int x, int y, int cx, int cy, global::Windows.Win32.Graphics.Gdi.HDC hdcSrc, int x1, int y1, global::Windows.Win32.Graphics.Gdi.ROP_CODE rop);
        
        /// <summary>
        /// Returns the number of scan lines copied, or zero on failure; lpvBits may be null to have
        /// only the header filled in. A negative biHeight in lpbmi asks for the rows top-down.
        /// </summary>
        [global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
        [global::System.Runtime.InteropServices.DllImport("GDI32.dll", ExactSpelling = true)]
        internal static extern unsafe int GetDIBits(global::Windows.Win32.Graphics.Gdi.HDC hdc, global::Windows.Win32.Graphics.Gdi.HBITMAP hbm, uint start, uint cLines, [global::System.Runtime.InteropServices.Optional] void* lpvBits, global::Windows.Win32.Graphics.Gdi.BITMAPINFO* lpbmi, global::Windows.Win32.Graphics.Gdi.DIB_USAGE usage);

        /// <summary>
        /// Same reference handling as the SafeHandle SelectObject overload, but the scan-line count
        /// is returned unchanged.
        /// </summary>
        [global::System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        internal static unsafe int GetDIBits(global::Windows.Win32.Graphics.Gdi.HDC hdc, global::System.Runtime.InteropServices.SafeHandle hbm, uint start, uint cLines, void* lpvBits, global::Windows.Win32.Graphics.Gdi.BITMAPINFO* lpbmi, global::Windows.Win32.Graphics.Gdi.DIB_USAGE usage)
        {
            bool hbmAddRef = false;
            try
            {
                global::Windows.Win32.Graphics.Gdi.HBITMAP __hbm_local;
                if (hbm is not null)
                {
                    hbm.DangerousAddRef(ref hbmAddRef);
                    __hbm_local = (global::Windows.Win32.Graphics.Gdi.HBITMAP)hbm.DangerousGetHandle();
                }
                else
                {
                    throw new global::System.ArgumentNullException(nameof(hbm));
                }
                return global::Windows.Win32.PInvoke.GetDIBits(hdc, __hbm_local, start, cLines, lpvBits, lpbmi, usage);
            }
            finally
            {
                if (hbmAddRef)
                    hbm.DangerousRelease();
            }
        }
        
        /// <summary>
        /// Saves the last error, so the reason for a failed close can be retrieved.
        /// </summary>
        [global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
        [global::System.Runtime.InteropServices.DllImport("KERNEL32.dll", ExactSpelling = true, SetLastError = true)]
        internal static extern global::Windows.Win32.Foundation.BOOL CloseHandle(global::Windows.Win32.Foundation.HANDLE hObject);
        
        /// <summary>
        /// A null window yields a DC for the entire screen; it must be returned with ReleaseDC, not
        /// DeleteDC.
        /// </summary>
        [global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
        [global::System.Runtime.InteropServices.DllImport("USER32.dll", ExactSpelling = true)]
        internal static extern global::Windows.Win32.Graphics.Gdi.HDC GetDC(global::Windows.Win32.Foundation.HWND hWnd);
        
        /// <summary>
        /// Returns 1 when the DC was released and 0 otherwise.
        /// </summary>
        [global::System.Runtime.InteropServices.DefaultDllImportSearchPaths(global::System.Runtime.InteropServices.DllImportSearchPath.System32)]
        [global::System.Runtime.InteropServices.DllImport("USER32.dll", ExactSpelling = true)]
        internal static extern int ReleaseDC(global::Windows.Win32.Foundation.HWND hWnd, global::Windows.Win32.Graphics.Gdi.HDC hDC);
    }
}
