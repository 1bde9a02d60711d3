namespace Windows.Win32.Graphics.Gdi;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
[global::System.Flags]
internal enum DEVMODE_FIELD_FLAGS : uint
{
    DM_SPECVERSION = 1025,
    /// <summary>
    /// Printer only.
    /// </summary>
    DM_ORIENTATION = 1,
    /// <summary>
    /// Printer only.
    /// </summary>
    DM_PAPERSIZE = 2,
    /// <summary>
    /// Printer only.
    /// </summary>
    DM_PAPERLENGTH = 4,
    /// <summary>
    /// Printer only.
    /// </summary>
    DM_PAPERWIDTH = 8,
    /// <summary>
    /// Printer only.
    /// </summary>
    DM_SCALE = 0x00000010,
    /// <summary>
    /// Display only.
    /// </summary>
    DM_POSITION = 0x00000020,
    /// <summary>
    /// Printer only.
    /// </summary>
    DM_NUP = 0x00000040,
    /// <summary>
    /// Display only.
    /// </summary>
    DM_DISPLAYORIENTATION = 0x00000080,
    /// <summary>
    /// Printer only.
    /// </summary>
    DM_COPIES = 0x00000100,
    /// <summary>
    /// Printer only.
    /// </summary>
    DM_DEFAULTSOURCE = 0x00000200,
    /// <summary>
    /// Printer only.
    /// </summary>
    DM_PRINTQUALITY = 0x00000400,
    /// <summary>
    /// Printer only.
    /// </summary>
    DM_COLOR = 0x00000800,
    /// <summary>
    /// Printer only.
    /// </summary>
    DM_DUPLEX = 0x00001000,
    /// <summary>
    /// Printer only.
    /// </summary>
    DM_YRESOLUTION = 0x00002000,
    /// <summary>
    /// Printer only.
    /// </summary>
    DM_TTOPTION = 0x00004000,
    /// <summary>
    /// Printer only.
    /// </summary>
    DM_COLLATE = 0x00008000,
    /// <summary>
    /// Printer only.
    /// </summary>
    DM_FORMNAME = 0x00010000,
    /// <summary>
    /// Printer only.
    /// </summary>
    DM_LOGPIXELS = 0x00020000,
    DM_BITSPERPEL = 0x00040000,
    DM_PELSWIDTH = 0x00080000,
    DM_PELSHEIGHT = 0x00100000,
    DM_DISPLAYFLAGS = 0x00200000,
    DM_DISPLAYFREQUENCY = 0x00400000,
    DM_ICMMETHOD = 0x00800000,
    DM_ICMINTENT = 0x01000000,
    DM_MEDIATYPE = 0x02000000,
    DM_DITHERTYPE = 0x04000000,
    DM_PANNINGWIDTH = 0x08000000,
    DM_PANNINGHEIGHT = 0x10000000,
    /// <summary>
    /// Display only.
    /// </summary>
    DM_DISPLAYFIXEDOUTPUT = 0x20000000,
    /// <summary>
    /// Display Only.
    /// </summary>
    DM_INTERLACED = 2,
    /// <summary>
    /// Obsolete. Restored for legacy reasons.
    /// </summary>
    DM_UPDATE = 1,
    /// <summary>
    /// Obsolete. Restored for legacy reasons.
    /// </summary>
    DM_COPY = 2,
    /// <summary>
    /// Obsolete. Restored for legacy reasons.
    /// </summary>
    DM_PROMPT = 4,
    /// <summary>
    /// Obsolete. Restored for legacy reasons.
    /// </summary>
    DM_MODIFY = 8,
    /// <summary>
    /// Obsolete. Restored for legacy reasons.
    /// </summary>
    DM_IN_BUFFER = 8,
    /// <summary>
    /// Obsolete. Restored for legacy reasons.
    /// </summary>
    DM_IN_PROMPT = 4,
    /// <summary>
    /// Obsolete. Restored for legacy reasons.
    /// </summary>
    DM_OUT_BUFFER = 2,
    /// <summary>
    /// Obsolete. Restored for legacy reasons.
    /// </summary>
    DM_OUT_DEFAULT = 1,
}
