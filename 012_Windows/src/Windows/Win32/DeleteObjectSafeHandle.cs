namespace Windows.Win32;

/// <summary>
/// Represents a Win32 handle that can be closed with <see cref="PInvoke.DeleteObject(Graphics.Gdi.HGDIOBJ)"/>.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
internal class DeleteObjectSafeHandle : global::Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
{
    internal DeleteObjectSafeHandle() : base(true)
    {
    }

    internal DeleteObjectSafeHandle(nint preexistingHandle, bool ownsHandle = true) : base(ownsHandle)
    {
        SetHandle(preexistingHandle);
    }

    protected override bool ReleaseHandle() => PInvoke.DeleteObject((Graphics.Gdi.HGDIOBJ)handle);
}
