// Hand-written in the form CsWin32 generates (CsWin32 is not available): what the trial-state store uses.
using Windows.Win32.Foundation;

namespace Windows.Win32.Security.Credentials;

internal unsafe partial struct CREDENTIALW
{
    internal uint Flags;
    internal CRED_TYPE Type;
    internal PWSTR TargetName;
    internal PWSTR Comment;
    internal global::System.Runtime.InteropServices.ComTypes.FILETIME LastWritten;
    internal uint CredentialBlobSize;
    internal byte* CredentialBlob;
    internal CRED_PERSIST Persist;
    internal uint AttributeCount;
    internal void* Attributes;
    internal PWSTR TargetAlias;
    internal PWSTR UserName;
}

internal enum CRED_TYPE : uint
{
    CRED_TYPE_GENERIC = 1U,
}

internal enum CRED_PERSIST : uint
{
    CRED_PERSIST_LOCAL_MACHINE = 2U,
}
