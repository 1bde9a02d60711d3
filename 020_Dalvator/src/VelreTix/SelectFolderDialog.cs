/*
 * Shows the Windows shell folder picker through COM and returns the chosen file-system path, or
 * null if the user cancels. ShowDialog creates an IFileOpenDialog and adds folder-picking options
 * to the options it already has. It can also set a title and a starting folder. It then shows the
 * dialog modally over the owner window's handle, or with no owner. The dialog and the result item
 * are released in finally blocks, and the path is copied into a managed string before its native
 * buffer is freed.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Win32;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.System.Com;
using Windows.Win32.UI.Shell;

namespace VelreTix;

public sealed class SelectFolderDialog
{
    public unsafe string? ShowDialog(Window? owner, string? initialPath = null, string? title = null)
    {
        var result = PInvoke.CoCreateInstance(
            CLSID_FileOpenDialog,
            null,
            CLSCTX.CLSCTX_INPROC_SERVER,
            typeof(IFileOpenDialog).GUID,
            out var instance);

        result.ThrowOnFailure("CoCreateInstance(CLSID_FileOpenDialog)");

        var dialog = (IFileOpenDialog)instance;

        try
        {
            // Get existing options
            dialog.GetOptions(out FILEOPENDIALOGOPTIONS options);

            // Add options: must be filesystem folders, computed instantly from path,
            // no verification/file-existence checks, and don't add to recent docs
            options |=
                FILEOPENDIALOGOPTIONS.FOS_PICKFOLDERS |
                FILEOPENDIALOGOPTIONS.FOS_FORCEFILESYSTEM |
                FILEOPENDIALOGOPTIONS.FOS_NOVALIDATE |
                FILEOPENDIALOGOPTIONS.FOS_DONTADDTORECENT;

            dialog.SetOptions(options);

            // Optional: Set dialog title
            if (!string.IsNullOrEmpty(title))
            {
                dialog.SetTitle(title);
            }

            // Optional: Set initial folder
            if (!string.IsNullOrEmpty(initialPath))
            {
                string path = initialPath!;
                var iidShellItem = typeof(IShellItem).GUID;
                object? folderShellItem = null;

                // If the path cannot be parsed into a shell item, it is ignored and no starting
                // folder is set.
                var folderResult = PInvoke.SHCreateItemFromParsingName(path, null, iidShellItem, out folderShellItem);
                if (folderResult.Succeeded && folderShellItem != null)
                {
                    dialog.SetFolder((IShellItem)folderShellItem);
                    Marshal.ReleaseComObject(folderShellItem);
                }
            }

            // Get HWND of owner
            HWND ownerHandle = owner is not null
                ? new HWND(new WindowInteropHelper(owner).Handle)
                : HWND.Null;

            // Show dialog modally
            HRESULT showResult = dialog.Show(ownerHandle);

            // Cancellation comes back as the HRESULT form of ERROR_CANCELLED and is reported as
            // null instead of an exception, while any other failure throws.
            if (showResult == PInvoke.HRESULT_FROM_WIN32(WIN32_ERROR.ERROR_CANCELLED))
            {
                return null; // User cancelled
            }
            else
            {
                showResult.ThrowOnFailure("IFileOpenDialog.Show()");
            }

            // Get chosen item
            dialog.GetResult(out var item);

            try
            {
                item.GetDisplayName(SIGDN.SIGDN_FILESYSPATH, out PWSTR pszPath);
                string path = pszPath.ToString();
                // GetDisplayName allocates the string with the COM task allocator, so it is freed
                // here once it has been copied into a managed string.
                PInvoke.CoTaskMemFree((char*)pszPath);
                return path;
            }
            finally
            {
                Marshal.ReleaseComObject(item);
            }
        }
        finally
        {
            Marshal.ReleaseComObject(dialog);
        }
    }

    private static readonly Guid CLSID_FileOpenDialog = new("DC1C5A9C-E88A-4DDE-A5A1-60F82A20AEF7");
}
