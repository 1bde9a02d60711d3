/*
 * Managed declarations of Win32 types used for interop: display settings (DEVMODEW and its enums),
 * move-file flags and the window hook callback. Field order and sizes mirror the native
 * definitions because the structs are marshaled by position, so fields must not be reordered,
 * added or retyped. DEVMODEW holds two explicit-layout unions whose members overlap in memory. The
 * flag enums are combined with bitwise OR.
 */
using System;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Gdi;
using Windows.Win32.Storage.FileSystem;
using Windows.Win32.UI.WindowsAndMessaging;

namespace Windows.Win32.Foundation
{
    /// <summary>
    /// Point with signed 32-bit coordinates, used here for a display's position on the desktop.
    /// </summary>
    internal struct POINTL
    {
        internal int x;
        internal int y;
    }
}

namespace Windows.Win32.Graphics.Gdi
{
    /// <summary>
    /// By Win32 convention, callers set dmSize to the structure size and read only the members
    /// whose bits are set in dmFields.
    /// </summary>
    internal struct DEVMODEW
    {
        internal __char_32 dmDeviceName;
        internal ushort dmSpecVersion;
        internal ushort dmDriverVersion;
        internal ushort dmSize;
        internal ushort dmDriverExtra;
        internal DEVMODE_FIELD_FLAGS dmFields;
        /// <summary>
        /// Printer settings and display position/orientation share the same bytes at offset 0.
        /// Writing one set overwrites the other, so read only the set that matches the device.
        /// </summary>
        internal _Anonymous1_e__Union Anonymous1;
        internal DEVMODE_COLOR dmColor;
        internal DEVMODE_DUPLEX dmDuplex;
        internal short dmYResolution;
        internal DEVMODE_TRUETYPE_OPTION dmTTOption;
        internal DEVMODE_COLLATE dmCollate;
        internal __char_32 dmFormName;
        internal ushort dmLogPixels;
        internal uint dmBitsPerPel;
        internal uint dmPelsWidth;
        internal uint dmPelsHeight;
        /// <summary>
        /// dmDisplayFlags and dmNup are two names for the same 32-bit value.
        /// </summary>
        internal _Anonymous2_e__Union Anonymous2;
        internal uint dmDisplayFrequency;
        internal uint dmICMMethod;
        internal uint dmICMIntent;
        internal uint dmMediaType;
        internal uint dmDitherType;
        internal uint dmReserved1;
        internal uint dmReserved2;
        internal uint dmPanningWidth;
        internal uint dmPanningHeight;

        [StructLayout(LayoutKind.Explicit)]
        internal struct _Anonymous1_e__Union
        {
            [FieldOffset(0)]
            internal _Anonymous1_e__Struct Anonymous1;
            [FieldOffset(0)]
            internal _Anonymous2_e__Struct Anonymous2;

            internal struct _Anonymous1_e__Struct
            {
                internal short dmOrientation;
                internal short dmPaperSize;
                internal short dmPaperLength;
                internal short dmPaperWidth;
                internal short dmScale;
                internal short dmCopies;
                internal short dmDefaultSource;
                internal short dmPrintQuality;
            }

            internal struct _Anonymous2_e__Struct
            {
                /// <summary>
                /// Display origin, valid when DM_POSITION is set in dmFields.
                /// </summary>
                internal Windows.Win32.Foundation.POINTL dmPosition;
                internal DEVMODE_DISPLAY_ORIENTATION dmDisplayOrientation;
                internal DEVMODE_DISPLAY_FIXED_OUTPUT dmDisplayFixedOutput;
            }
        }

        [StructLayout(LayoutKind.Explicit)]
        internal struct _Anonymous2_e__Union
        {
            [FieldOffset(0)]
            internal uint dmDisplayFlags;
            [FieldOffset(0)]
            internal uint dmNup;
        }
    }

    internal enum DEVMODE_COLLATE : short
    {
        DMCOLLATE_FALSE = 0,
        DMCOLLATE_TRUE = 1,
    }

    internal enum DEVMODE_COLOR : short
    {
        DMCOLOR_MONOCHROME = 1,
        DMCOLOR_COLOR = 2,
    }

    internal enum DEVMODE_DISPLAY_FIXED_OUTPUT : uint
    {
        DMDFO_DEFAULT = 0,
        DMDFO_STRETCH = 1,
        DMDFO_CENTER = 2,
    }

    internal enum DEVMODE_DISPLAY_ORIENTATION : uint
    {
        DMDO_DEFAULT = 0,
        DMDO_90 = 1,
        DMDO_180 = 2,
        DMDO_270 = 3,
    }

    internal enum DEVMODE_DUPLEX : short
    {
        DMDUP_SIMPLEX = 1,
        DMDUP_VERTICAL = 2,
        DMDUP_HORIZONTAL = 3,
    }

    /// <summary>
    /// Several names share bits with different meanings. DM_UPDATE equals DM_ORIENTATION (0x1), and
    /// DM_INTERLACED, DM_COPY and DM_OUT_BUFFER are all 0x2, so a value cannot be turned back into
    /// a unique name.
    /// </summary>
    [Flags]
    internal enum DEVMODE_FIELD_FLAGS : uint
    {
        /// <summary>
        /// DM_SPECVERSION is a structure version number, not a field bit.
        /// </summary>
        DM_SPECVERSION = 0x401,
        DM_ORIENTATION = 0x1,
        DM_PAPERSIZE = 0x2,
        DM_PAPERLENGTH = 0x4,
        DM_PAPERWIDTH = 0x8,
        DM_SCALE = 0x10,
        DM_POSITION = 0x20,
        DM_NUP = 0x40,
        DM_DISPLAYORIENTATION = 0x80,
        DM_COPIES = 0x100,
        DM_DEFAULTSOURCE = 0x200,
        DM_PRINTQUALITY = 0x400,
        DM_COLOR = 0x800,
        DM_DUPLEX = 0x1000,
        DM_YRESOLUTION = 0x2000,
        DM_TTOPTION = 0x4000,
        DM_COLLATE = 0x8000,
        DM_FORMNAME = 0x10000,
        DM_LOGPIXELS = 0x20000,
        DM_BITSPERPEL = 0x40000,
        DM_PELSWIDTH = 0x80000,
        DM_PELSHEIGHT = 0x100000,
        DM_DISPLAYFLAGS = 0x200000,
        DM_DISPLAYFREQUENCY = 0x400000,
        DM_ICMMETHOD = 0x800000,
        DM_ICMINTENT = 0x1000000,
        DM_MEDIATYPE = 0x2000000,
        DM_DITHERTYPE = 0x4000000,
        DM_PANNINGWIDTH = 0x8000000,
        DM_PANNINGHEIGHT = 0x10000000,
        DM_DISPLAYFIXEDOUTPUT = 0x20000000,
        DM_INTERLACED = 0x2,
        DM_UPDATE = 0x1,
        DM_COPY = 0x2,
        DM_PROMPT = 0x4,
        DM_MODIFY = 0x8,
        DM_IN_BUFFER = 0x8,
        DM_IN_PROMPT = 0x4,
        DM_OUT_BUFFER = 0x2,
        DM_OUT_DEFAULT = 0x1,
    }

    internal enum DEVMODE_TRUETYPE_OPTION : short
    {
        DMTT_BITMAP = 1,
        DMTT_DOWNLOAD = 2,
        DMTT_SUBDEV = 3,
        DMTT_DOWNLOAD_OUTLINE = 4,
    }

    /// <summary>
    /// As uint these are 0xFFFFFFFF and 0xFFFFFFFE, which read as -1 and -2 when treated as signed
    /// 32-bit integers.
    /// </summary>
    internal enum ENUM_DISPLAY_SETTINGS_MODE : uint
    {
        ENUM_CURRENT_SETTINGS = 0xFFFFFFFF,
        ENUM_REGISTRY_SETTINGS = 0xFFFFFFFE,
    }
}

namespace Windows.Win32.Storage.FileSystem
{
    /// <summary>
    /// Combine these with OR; for example, MOVEFILE_REPLACE_EXISTING | MOVEFILE_COPY_ALLOWED = 0x3.
    /// </summary>
    [Flags]
    internal enum MOVE_FILE_FLAGS : uint
    {
        MOVEFILE_COPY_ALLOWED = 0x2,
        MOVEFILE_CREATE_HARDLINK = 0x10,
        MOVEFILE_DELAY_UNTIL_REBOOT = 0x4,
        MOVEFILE_REPLACE_EXISTING = 0x1,
        MOVEFILE_WRITE_THROUGH = 0x8,
        MOVEFILE_FAIL_IF_NOT_TRACKABLE = 0x20,
    }
}

namespace Windows.Win32.UI.WindowsAndMessaging
{
    /// <summary>
    /// The Winapi convention lets the delegate be passed to native code as a hook procedure. The
    /// managed delegate must stay referenced while the hook is installed, or the garbage collector
    /// may free it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Winapi)]
    internal delegate Windows.Win32.Foundation.LRESULT HOOKPROC(int code, Windows.Win32.Foundation.WPARAM wParam, Windows.Win32.Foundation.LPARAM lParam);
}
