/*
 * Shows the Windows shell's common open dialog in folder-picking mode through COM and returns the
 * chosen folder's file-system path, or null when the user cancels. HResultExtensions turns failed
 * HRESULTs into a COMException that carries a message and the exception for that code. All COM
 * objects are released in finally blocks.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.System.Com;
using Windows.Win32.UI.Shell;

namespace Dalvator;

internal static class HResultExtensions
{
    internal static void ThrowOnFailure(this HRESULT hr, string message)
    {
        if(hr.Failed)
        {
            throw new COMException(message, Marshal.GetExceptionForHR(hr));
        }
    }
}

public sealed class SelectFolderDialog
{
    /// <summary>
    /// Class ID of the shell's common file open dialog.
    /// </summary>
    private static readonly Guid CLSID_FileOpenDialog = new("DC1C5A9C-E88A-4DDE-A5A1-60F82A20AEF7");

    public unsafe string? ShowDialog(Window? owner, string? initialPath = null, string? title = null)
    {
        PInvoke.CoCreateInstance(
            CLSID_FileOpenDialog,
            null,
            CLSCTX.CLSCTX_INPROC_SERVER,
            typeof(IFileOpenDialog).GUID,
            out var dialogObj).ThrowOnFailure($"CoCreateInstance(CLSID_FileOpenDialog)");

        var dialog = (IFileOpenDialog)dialogObj;
        try
        {
            dialog.GetOptions(out var options);
            // Adds folder picking, file-system-only results, no validation of the selection and no
            // entry in recent items to the dialog's default options.
            options |= FILEOPENDIALOGOPTIONS.FOS_PICKFOLDERS
                | FILEOPENDIALOGOPTIONS.FOS_FORCEFILESYSTEM
                | FILEOPENDIALOGOPTIONS.FOS_NOVALIDATE
                | FILEOPENDIALOGOPTIONS.FOS_DONTADDTORECENT;
            dialog.SetOptions(options);

            if (!string.IsNullOrEmpty(title))
            {
                dialog.SetTitle(title);
            }

            // An initial path that cannot be parsed into a shell item is silently ignored, and the
            // dialog opens at its default folder.
            if (!string.IsNullOrEmpty(initialPath))
            {
                var hr = PInvoke.SHCreateItemFromParsingName(initialPath, null, typeof(IShellItem).GUID, out var folderObj);
                if (hr.Succeeded && folderObj is { } item)
                {
                    dialog.SetFolder((IShellItem)item);
                    Marshal.ReleaseComObject(folderObj);
                }
            }

            // With no owner window the dialog opens unowned; otherwise it is modal to the WPF
            // window's native handle.
            var owner1 = owner == null ? HWND.Null : new HWND(new WindowInteropHelper(owner).Handle);
            var hr1 = dialog.Show(owner1);

            // Cancelling is turned into a null result; any other failure throws.
            if (hr1 == PInvoke.HRESULT_FROM_WIN32(WIN32_ERROR.ERROR_CANCELLED))
            {
                return null;
            }
            hr1.ThrowOnFailure("IFileOpenDialog.Show()");

            dialog.GetResult(out var item1);
            try
            {
                item1.GetDisplayName(SIGDN.SIGDN_FILESYSPATH, out var result);
                var raw = result.ToString();
                // The shell allocates the path string, so it is copied into a managed string and
                // then freed with CoTaskMemFree.
                PInvoke.CoTaskMemFree(result.Value);
                return raw;
            }
            finally
            {
                Marshal.ReleaseComObject(item1);
            }
        }
        finally
        {
            Marshal.ReleaseComObject(dialog);
        }
    }
}
