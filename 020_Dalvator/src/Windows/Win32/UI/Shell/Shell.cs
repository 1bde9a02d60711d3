#pragma warning disable CS0649 // set by native code
// Hand-written in the form CsWin32 generates with marshaling (CsWin32 is not available): the Shell
// folder picker that SelectFolderDialog drives as runtime-callable COM objects, and the CF_HDROP header.
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;

namespace Windows.Win32.UI.Shell;

/// <summary>IFileDialog's methods (after IModalWindow.Show) in vtable order up to GetResult; the
/// placeholders keep the slots of the methods Dalvator does not call.</summary>
[ComImport, Guid("D57C7288-D4AD-4768-BE02-9D969532D960"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IFileOpenDialog
{
    [PreserveSig]
    HRESULT Show(HWND hwndOwner);
    void SetFileTypes();
    void SetFileTypeIndex();
    void GetFileTypeIndex();
    void Advise();
    void Unadvise();
    void SetOptions(FILEOPENDIALOGOPTIONS fos);
    void GetOptions(out FILEOPENDIALOGOPTIONS pfos);
    void SetDefaultFolder();
    void SetFolder(IShellItem psi);
    void GetFolder();
    void GetCurrentSelection();
    void SetFileName();
    void GetFileName();
    void SetTitle([MarshalAs(UnmanagedType.LPWStr)] string pszTitle);
    void SetOkButtonLabel();
    void SetFileNameLabel();
    void GetResult(out IShellItem ppsi);
}

[ComImport, Guid("43826D1E-E718-42EE-BC55-A1E261C37BFE"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IShellItem
{
    void BindToHandler();
    void GetParent();
    void GetDisplayName(SIGDN sigdnName, out PWSTR ppszName);
}

[global::System.Flags]
internal enum FILEOPENDIALOGOPTIONS : uint
{
    FOS_PICKFOLDERS = 0x00000020U,
    FOS_FORCEFILESYSTEM = 0x00000040U,
    FOS_NOVALIDATE = 0x00000100U,
    FOS_DONTADDTORECENT = 0x02000000U,
}

internal enum SIGDN
{
    SIGDN_FILESYSPATH = unchecked((int)0x80058000),
}

/// <summary>Header of a CF_HDROP block: the file list starts pFiles bytes from its start.</summary>
internal partial struct DROPFILES
{
    internal uint pFiles;
    internal global::System.Drawing.Point pt;
    internal BOOL fNC;
    internal BOOL fWide;
}
