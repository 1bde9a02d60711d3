using System;
using System.CodeDom.Compiler;

namespace Windows.Win32.System.Com;

#pragma warning disable SYSLIB1054

/// <summary>
/// Defines the context in which newly created objects will run.
/// </summary>
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.217+533aa1bddf.RR")]
[Flags]
internal enum CLSCTX : uint
{
    /// <summary>
    /// The code that creates and manages objects of this class is a DLL that runs in the
    /// same process as the caller of the function specifying the class context.
    /// </summary>
    CLSCTX_INPROC_SERVER = 0x1,

    /// <summary>
    /// The code that manages objects of this class is an in-process handler. This is a
    /// DLL that runs in the client process and implements client-side structures of this class
    /// when instances of the class are accessed remotely.
    /// </summary>
    CLSCTX_INPROC_HANDLER = 0x2,

    /// <summary>
    /// The EXE code that creates and manages objects of this class runs on same machine but is loaded in a separate process space.
    /// </summary>
    CLSCTX_LOCAL_SERVER = 0x4,

    CLSCTX_INPROC_SERVER16 = 0x8,

    /// <summary>
    /// Clsctx remote server.
    /// </summary>
    CLSCTX_REMOTE_SERVER = 0x10,

    /// <summary>
    /// Clsctx inproc handler 16.
    /// </summary>
    CLSCTX_INPROC_HANDLER16 = 0x20,

    /// <summary>
    /// Clsctx reserved 1.
    /// </summary>
    CLSCTX_RESERVED1 = 0x40,

    /// <summary>
    /// Clsctx reserved 2.
    /// </summary>
    CLSCTX_RESERVED2 = 0x80,

    /// <summary>
    /// Clsctx reserved 3.
    /// </summary>
    CLSCTX_RESERVED3 = 0x100,

    /// <summary>
    /// Clsctx reserved 4.
    /// </summary>
    CLSCTX_RESERVED4 = 0x200,

    /// <summary>
    /// The caller should never load an object's code.
    /// </summary>
    CLSCTX_NO_CODE_DOWNLOAD = 0x400,

    /// <summary>
    /// Reserved. Must not be used.
    /// </summary>
    CLSCTX_RESERVED5 = 0x800,

    CLSCTX_NO_CUSTOM_MARSHAL = 0x1000,

    /// <summary>
    /// An application should enable an object to be downloaded as specified by the
    /// CODEBASE property specified in the class store.
    /// </summary>
    CLSCTX_ENABLE_CODE_DOWNLOAD = 0x2000,

    CLSCTX_NO_FAILURE_LOG = 0x4000,

    /// <summary>
    /// Disable activate-as-activator.
    /// </summary>
    CLSCTX_DISABLE_AAA = 0x8000,

    /// <summary>
    /// Enable activate-as-activator. This flag works in conjunction with existing COM-registration flags (ActivateAtStorage, RunAs, SurrogateServer), but does not override existing settings.
    /// </summary>
    CLSCTX_ENABLE_AAA = 0x10000,

    /// <summary>
    /// Begin this activation from the default context of the current application domain.
    /// </summary>
    CLSCTX_FROM_DEFAULT_CONTEXT = 0x20000,

    /// <summary>
    /// Activate or connect to a 32-bit version of the server; fail if one is not registered.
    /// </summary>
    CLSCTX_ACTIVATE_X86_SERVER = 0x40000,

    /// <summary>
    /// Clsctx activate X86 server.
    /// </summary>
    CLSCTX_ACTIVATE_32_BIT_SERVER = CLSCTX_ACTIVATE_X86_SERVER,

    /// <summary>
    /// Activate or connect to a 64-bit version of the server; fail if one is not registered.
    /// </summary>
    CLSCTX_ACTIVATE_64_BIT_SERVER = 0x80000,

    /// <summary>
    /// Enables the cloaking.
    /// </summary>
    CLSCTX_ENABLE_CLOAKING = 0x100000,

    /// <summary>
    /// Clsctx appcontainer.
    /// </summary>
    CLSCTX_APPCONTAINER = 0x400000,

    CLSCTX_ACTIVATE_AAA_AS_IU = 0x800000,

    /// <summary>
    /// Clsctx reserved 6.
    /// </summary>
    CLSCTX_RESERVED6 = 0x1000000,

    /// <summary>
    /// Clsctx activate arm 32 server.
    /// </summary>
    CLSCTX_ACTIVATE_ARM32_SERVER = 0x2000000,

    /// <summary>
    /// Clsctx allow lower trust registration.
    /// </summary>
    CLSCTX_ALLOW_LOWER_TRUST_REGISTRATION = 0x4000000,

    CLSCTX_PS_DLL = 0x80000000,

    /// <summary>
    /// Combines the clsctx inproc server, clsctx inproc handler, clsctx local server, and clsctx remote server flags to enable creating an object
    /// in any of the available contexts.
    /// </summary>
    CLSCTX_ALL = CLSCTX_INPROC_SERVER | CLSCTX_INPROC_HANDLER | CLSCTX_LOCAL_SERVER | CLSCTX_REMOTE_SERVER,

    /// <summary>
    /// Either in process or out of process.
    /// </summary>
    CLSCTX_SERVER = CLSCTX_INPROC_SERVER | CLSCTX_LOCAL_SERVER | CLSCTX_REMOTE_SERVER,
}

#pragma warning restore SYSLIB1054
