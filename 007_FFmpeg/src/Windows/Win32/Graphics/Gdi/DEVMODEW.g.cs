using System.Runtime.InteropServices;
using global::Windows.Win32.Foundation;

namespace Windows.Win32.Graphics.Gdi;

[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
internal unsafe struct DEVMODEW
{
    /// <summary>
    /// <para>A null-terminated string that specifies the name of the device the driver supports, for example "PCL/HP LaserJet" in the case of PCL/HP LaserJet. This string is unique among device drivers.</para>
    /// <para>If this member begins with "DsDriver_", the spooler ignores the <b>dmFields</b> member. Instead, the spooler assumes the device driver will be using all of the <b>DEVMODE</b> members.</para>
    /// </summary>
    internal __char_32 dmDeviceName;

    /// <summary>
    /// <para>The version number of the initialization data specification on which the structure is based. To ensure the correct version is used for any operating system, use <b>DM_SPECVERSION</b> for this member.</para>
    /// <para>The printer driver supports the version of the <b>DEVMODE</b> structure specified by this member.</para>
    /// </summary>
    internal ushort dmSpecVersion;

    /// <summary>
    /// <para>The printer driver version number assigned by the printer driver developer.</para>
    /// <para>Gets the printer driver version number in the form 0xAABB, where AA is the major version and BB is the minor version number.</para>
    /// </summary>
    internal ushort dmDriverVersion;

    /// <summary>
    /// <para>The size, in bytes, of the <b>DEVMODE</b> structure, not including any private driver-defined data that might follow the <b>dmFormName</b> member.</para>
    /// </summary>
    internal ushort dmSize;

    /// <summary>
    /// <para>The size, in bytes, of the private driver-data that follows this structure.</para>
    /// <para>If a device driver does not use device-independent data, this member can be 0.</para>
    /// </summary>
    internal ushort dmDriverExtra;

    /// <summary>
    /// <para>A bitmask value that indicates which of the subsequent <b>DEVMODE</b> structure members have been initialized. For example, if the <b>dmFormName</b> member contains a valid paper size name, bits <b>DM_FORMNAME</b> and <b>DM_PAPERSIZE</b> should be set. If the driver supports duplex printing, <b>DEVMODE</b> should be expanded, and <b>DM_DUPLEX</b> would also be set.</para>
    /// </summary>
    internal DEVMODE_FIELD_FLAGS dmFields;

    /// <summary>
    /// <para>The printer's orientation.</para>
    /// </summary>
    internal _Anonymous1_e__Union Anonymous1;

    /// <summary>
    /// <para>Specifies whether to print in color or monochrome.</para>
    /// </summary>
    internal DEVMODE_COLOR dmColor;

    /// <summary>
    /// <para>Specifies whether to print on one or both sides of the paper.</para>
    /// </summary>
    internal DEVMODE_DUPLEX dmDuplex;

    /// <summary>
    /// <para>For drivers that support the printing of bitmaps at various resolutions, this member specifies the y resolution, in dots per inch, of the bitmap to print.</para>
    /// </summary>
    internal short dmYResolution;

    /// <summary>
    /// <para>How to print TrueType fonts.</para>
    /// </summary>
    internal DEVMODE_TRUETYPE_OPTION dmTTOption;

    /// <summary>
    /// <para>Whether to collate when printing multiple copies.</para>
    /// </summary>
    internal DEVMODE_COLLATE dmCollate;

    /// <summary>
    /// <para>The name of the form to use (for example "Letter" or "Legal"); this member is zero if the device driver does not support named forms.</para>
    /// <para>The complete set of form names supported by a device can be obtained with a call to the <a href="https://docs.microsoft.com/windows/win32/api/winspool/nf-winspool-enumformsw">EnumForms</a> function.</para>
    /// <para>At a minimum, all printer drivers support the following form names:</para>
    /// <para>Letter<br/>Letter Small<br/>Tabloid<br/>Ledger<br/>Legal<br/>Statement<br/>Executive<br/>A3 Sheet<br/>A4 Sheet<br/>A4 Small Sheet<br/>A5 Sheet<br/>B4 Sheet<br/>B5 Sheet<br/>Folio<br/>Quarto<br/>10 x 14<br/>11 x 17<br/>Note<br/>Envelope #9, Envelope #10, Envelope #11, Envelope #12, Envelope #14, Envelope B4, Envelope B5, Envelope B6, Envelope C65, Envelope C3, Envelope C4, Envelope C5, Envelope C6, Envelope DL, Envelope Italy, Envelope Monarch, Envelope Personal, US Std Fanfold, German Std Fanfold, German Legal Fanfold, B4 (JIS) Sheet, B5 (JIS) Sheet, Double Postcard (JIS)</para>
    /// </summary>
    internal __char_32 dmFormName;

    /// <summary>
    /// <para>Specific to printer drivers, this member is not used by display drivers.</para>
    /// </summary>
    internal ushort dmLogPixels;

    /// <summary>
    /// <para>The color resolution, in bits per pixel, of the display device (for example: 4 bits for 16 colors, 8 bits for 256 colors or 16 bits for 65,536 colors).</para>
    /// </summary>
    internal uint dmBitsPerPel;

    /// <summary>
    /// <para>The width, in pixels, of the visible device surface.</para>
    /// </summary>
    internal uint dmPelsWidth;

    /// <summary>
    /// <para>The height, in pixels, of the visible device surface.</para>
    /// </summary>
    internal uint dmPelsHeight;

    /// <summary>
    /// <para>Driver-specific display mode flags.</para>
    /// </summary>
    internal _Anonymous2_e__Union Anonymous2;

    /// <summary>
    /// <para>The frequency, in hertz (cycles per second), of the display device in a particular mode.</para>
    /// </summary>
    internal uint dmDisplayFrequency;

    /// <summary>
    /// <para>Specifies how ICM is handled. For a non-ICM application, this member determines if ICM is enabled or disabled. For ICM applications, Windows examines this member to determine how to handle ICM support.</para>
    /// <para>This member can be one of the following predefined values (along with any ICM values contained in Wingdi.h):</para>
    /// <para>Non-ICM applications should set this member to <b>DMICMMETHOD_SYSTEM</b> or <b>DMICMMETHOD_NONE</b>. ICM applications should set this member to zero or to the preferred ICM method for the application. Each method (including <b>DMICMMETHOD_NONE</b>)can be superseded by a per-document setting.</para>
    /// <para><b>DMICMMETHOD_USER</b> was introduced in Windows 2000.</para>
    /// </summary>
    internal uint dmICMMethod;

    /// <summary>
    /// <para>Specifies which of the three possible color matching methods, or intents, should be used by default. This member is primarily for non-ICM applications. ICM applications can establish intents by using the <a href="https://docs.microsoft.com/windows/win32/api/wingdi/nf-wingdi-seticmprofilea">ICM functions</a>.</para>
    /// <para>This member can be one of the following predefined values (along with any ICM values contained in Wingdi.h):</para>
    /// </summary>
    internal uint dmICMIntent;

    /// <summary>
    /// <para>The printer's current media.</para>
    /// </summary>
    internal uint dmMediaType;

    /// <summary>
    /// <para>Specifies how dithering is to be done.</para>
    /// </summary>
    internal uint dmDitherType;

    /// <summary>
    /// <para>Reserved; must be zero.</para>
    /// </summary>
    internal uint dmReserved1;

    /// <summary>
    /// <para>Reserved; must be zero.</para>
    /// </summary>
    internal uint dmReserved2;

    /// <summary>
    /// <para>Specifies the width of the panning window for devices that can display only part of a large surface. For example, a printer that can print a surface 11 by 17 inches but can output only an area 8.5 by 11 inches selects a panning window of 8.5 by_11 inches. The printer can use the panning members <b>dmPanningWidth</b> and <b>dmPanningHeight</b> to specify where on a virtual printer surface the panning window should be placed.</para>
    /// </summary>
    internal uint dmPanningWidth;

    /// <summary>
    /// <para>Specifies the height of the panning window for devices that can display only part of a large surface. For example, a printer that can print a surface 11 by 17 inches but can output only an area 8.5 by 11 inches selects a panning window of 8.5 by 11 inches. The printer can use the panning members <b>dmPanningWidth</b> and <b>dmPanningHeight</b> to specify where on a virtual printer surface the panning window should be placed.</para>
    /// </summary>
    internal uint dmPanningHeight;


    [StructLayout(LayoutKind.Explicit)]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
    internal struct _Anonymous1_e__Union
    {
        [FieldOffset(0)]
        internal _Anonymous1_e__Union._Anonymous1_e__Struct Anonymous1;

        [FieldOffset(0)]
        internal _Anonymous1_e__Union._Anonymous2_e__Struct Anonymous2;


        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
        internal struct _Anonymous1_e__Struct
        {
            /// <summary>
            /// <para>For printer drivers, the orientation of the paper. This member can be one of the following predefined values.</para>
            /// <para><div class="tablediv"><table class="classTable"><tr><th>Value</th><th>Meaning</th></tr><tr><td><b>DMORIENT_PORTRAIT</b></td><td>Portrait (the short edge of the paper is vertical).</td></tr><tr><td><b>DMORIENT_LANDSCAPE</b></td><td>Landscape (the long edge of the paper is vertical).</td></tr></table></div></para>
            /// </summary>
            internal short dmOrientation;

            /// <summary>
            /// <para>For printer drivers, the size of the paper to print on. This member can be one of the following predefined values or a driver-defined value greater than or equal to <b>DMPAPER_USER</b>.</para>
            /// <para><div class="tablediv"><table class="classTable"><tr><th>Value</th><th>Meaning</th></tr><tr><td><b>DMPAPER_LETTER</b></td><td>Letter, 8 1/2 x 11 in</td></tr><tr><td><b>DMPAPER_LEGAL</b></td><td>Legal, 8 1/2 x 14 in</td></tr><tr><td><b>DMPAPER_A4</b></td><td>A4 Sheet, 210 x 297 mm</td></tr><tr><td><b>DMPAPER_CSHEET</b></td><td>C Sheet, 17 x 22 in</td></tr><tr><td><b>DMPAPER_DSHEET</b></td><td>D Sheet, 22 x 34 in</td></tr><tr><td><b>DMPAPER_ESHEET</b></td><td>E Sheet, 34 x 44 in</td></tr><tr><td><b>DMPAPER_LETTERSMALL</b></td><td>Letter Small, 8 1/2 x 11 in</td></tr><tr><td><b>DMPAPER_TABLOID</b></td><td>Tabloid, 11 x 17 in</td></tr><tr><td><b>DMPAPER_LEDGER</b></td><td>Ledger, 17 x 11 in</td></tr><tr><td><b>DMPAPER_STATEMENT</b></td><td>Statement, 5 1/2 x 8 1/2 in</td></tr><tr><td><b>DMPAPER_EXECUTIVE</b></td><td>Executive, 7 1/4 x 10 1/2 in</td></tr><tr><td><b>DMPAPER_A3</b></td><td>A3 sheet, 297 x 420 mm</td></tr><tr><td><b>DMPAPER_A4SMALL</b></td><td>A4 small sheet, 210 x 297 mm</td></tr><tr><td><b>DMPAPER_A5</b></td><td>A5 sheet, 148 x 210 mm</td></tr><tr><td><b>DMPAPER_B4</b></td><td>B4 sheet, 250 x 354</td></tr><tr><td><b>DMPAPER_B5</b></td><td>B5 sheet, 182 x 257 mm</td></tr><tr><td><b>DMPAPER_FOLIO</b></td><td>Folio, 8 1/2 x 13 in</td></tr><tr><td><b>DMPAPER_QUARTO</b></td><td>Quarto, 215 x 275 mm</td></tr><tr><td><b>DMPAPER_10X14</b></td><td>10x14 in</td></tr><tr><td><b>DMPAPER_11X17</b></td><td>11x17 in</td></tr><tr><td><b>DMPAPER_NOTE</b></td><td>Note, 8 1/2 x 11 in</td></tr><tr><td><b>DMPAPER_ENV_9</b></td><td>#9 Envelope, 3 7/8 x 8 7/8 in</td></tr><tr><td><b>DMPAPER_ENV_10</b></td><td>#10 Envelope, 4 1/8 x 9 1/2 in</td></tr><tr><td><b>DMPAPER_ENV_11</b></td><td>#11 Envelope, 4 1/2 x 10 3/8 in</td></tr><tr><td><b>DMPAPER_ENV_12</b></td><td>#12 Envelope, 4 3/4 x 11 in</td></tr><tr><td><b>DMPAPER_ENV_14</b></td><td>#14 Envelope, 5 x 11 1/2 in</td></tr><tr><td><b>DMPAPER_ENV_DL</b></td><td>DL Envelope, 110 x 220 mm</td></tr><tr><td><b>DMPAPER_ENV_C5</b></td><td>C5 Envelope, 162 x 229 mm</td></tr><tr><td><b>DMPAPER_ENV_C3</b></td><td>C3 Envelope, 324 x 458 mm</td></tr><tr><td><b>DMPAPER_ENV_C4</b></td><td>C4 Envelope, 229 x 324 mm</td></tr><tr><td><b>DMPAPER_ENV_C6</b></td><td>C6 Envelope, 114 x 162 mm</td></tr><tr><td><b>DMPAPER_ENV_C65</b></td><td>C65 Envelope, 114 x 229 mm</td></tr><tr><td><b>DMPAPER_ENV_B4</b></td><td>B4 Envelope, 250 x 353 mm</td></tr><tr><td><b>DMPAPER_ENV_B5</b></td><td>B5 Envelope, 176 x 250 mm</td></tr><tr><td><b>DMPAPER_ENV_B6</b></td><td>B6 Envelope, 176 x 125 mm</td></tr><tr><td><b>DMPAPER_ENV_ITALY</b></td><td>Italy Envelope, 110 x 230 mm</td></tr><tr><td><b>DMPAPER_ENV_MONARCH</b></td><td>Monarch Envelope, 3 7/8 x 7 1/2 in</td></tr><tr><td><b>DMPAPER_ENV_PERSONAL</b></td><td>6 3/4 Envelope, 3 5/8 x 6 1/2 in</td></tr><tr><td><b>DMPAPER_FANFOLD_US</b></td><td>US Std Fanfold, 14 7/8 x 11 in</td></tr><tr><td><b>DMPAPER_FANFOLD_STD_GERMAN</b></td><td>German Std Fanfold, 8 1/2 x 12 in</td></tr><tr><td><b>DMPAPER_FANFOLD_LGL_GERMAN</b></td><td>German Legal Fanfold, 8 1/2 x 13 in</td></tr><tr><td><b>DMPAPER_ISO_B4</b></td><td>B4 (ISO) 250 x 353 mm</td></tr><tr><td><b>DMPAPER_JAPANESE_POSTCARD</b></td><td>Japanese Postcard, 100 x 148 mm</td></tr><tr><td><b>DMPAPER_9X11</b></td><td>9 x 11 in</td></tr><tr><td><b>DMPAPER_10X11</b></td><td>10 x 11 in</td></tr><tr><td><b>DMPAPER_15X11</b></td><td>15 x 11 in</td></tr><tr><td><b>DMPAPER_ENV_INVITE</b></td><td>Envelope Invite 220 x 220 mm</td></tr><tr><td><b>DMPAPER_RESERVED_48</b></td><td>RESERVED--DO NOT USE</td></tr><tr><td><b>DMPAPER_RESERVED_49</b></td><td>RESERVED--DO NOT USE</td></tr><tr><td><b>DMPAPER_LETTER_EXTRA</b></td><td>Letter Extra 9\275 x 12 in</td></tr><tr><td><b>DMPAPER_LEGAL_EXTRA</b></td><td>Legal Extra 9\275 x 15 in</td></tr><tr><td><b>DMPAPER_TABLOID_EXTRA</b></td><td>Tabloid Extra 11.69 x 18 in</td></tr><tr><td><b>DMPAPER_A4_EXTRA</b></td><td>A4 Extra 9.27 x 12.69 in</td></tr><tr><td><b>DMPAPER_LETTER_TRANSVERSE</b></td><td>Letter Transverse 8\275 x 11 in</td></tr><tr><td><b>DMPAPER_A4_TRANSVERSE</b></td><td>A4 Transverse 210 x 297 mm</td></tr><tr><td><b>DMPAPER_LETTER_EXTRA_TRANSVERSE</b></td><td>Letter Extra Transverse 9\275 x 12 in</td></tr><tr><td><b>DMPAPER_A_PLUS</b></td><td>SuperA/SuperA/A4 227 x 356 mm</td></tr><tr><td><b>DMPAPER_B_PLUS</b></td><td>SuperB/SuperB/A3 305 x 487 mm</td></tr><tr><td><b>DMPAPER_LETTER_PLUS</b></td><td>Letter Plus 8\275 x 12.69 in</td></tr><tr><td><b>DMPAPER_A4_PLUS</b></td><td>A4 Plus 210 x 330 mm</td></tr><tr><td><b>DMPAPER_A5_TRANSVERSE</b></td><td>A5 Transverse 148 x 210 mm</td></tr><tr><td><b>DMPAPER_B5_TRANSVERSE</b></td><td>B5 (JIS) Transverse 182 x 257 mm</td></tr><tr><td><b>DMPAPER_A3_EXTRA</b></td><td>A3 Extra 322 x 445 mm</td></tr><tr><td><b>DMPAPER_A5_EXTRA</b></td><td>A5 Extra 174 x 235 mm</td></tr><tr><td><b>DMPAPER_B5_EXTRA</b></td><td>B5 (ISO) Extra 201 x 276 mm</td></tr><tr><td><b>DMPAPER_A2</b></td><td>A2 420 x 594 mm</td></tr><tr><td><b>DMPAPER_A3_TRANSVERSE</b></td><td>A3 Transverse 297 x 420 mm</td></tr><tr><td><b>DMPAPER_A3_EXTRA_TRANSVERSE</b></td><td>A3 Extra Transverse 322 x 445 mm</td></tr><tr><td><b>DMPAPER_DBL_JAPANESE_POSTCARD</b></td><td>Japanese Double Postcard 200 x 148 mm</td></tr><tr><td><b>DMPAPER_A6</b></td><td>A6 105 x 148 mm</td></tr><tr><td><b>DMPAPER_JENV_KAKU2</b></td><td>Japanese Envelope Kaku #2</td></tr><tr><td><b>DMPAPER_JENV_KAKU3</b></td><td>Japanese Envelope Kaku #3</td></tr><tr><td><b>DMPAPER_JENV_CHOU3</b></td><td>Japanese Envelope Chou #3</td></tr><tr><td><b>DMPAPER_JENV_CHOU4</b></td><td>Japanese Envelope Chou #4</td></tr><tr><td><b>DMPAPER_LETTER_ROTATED</b></td><td>Letter Rotated 11 x 8\275 in</td></tr><tr><td><b>DMPAPER_A3_ROTATED</b></td><td>A3 Rotated 420 x 297 mm</td></tr><tr><td><b>DMPAPER_A4_ROTATED</b></td><td>A4 Rotated 297 x 210 mm</td></tr><tr><td><b>DMPAPER_A5_ROTATED</b></td><td>A5 Rotated 210 x 148 mm</td></tr><tr><td><b>DMPAPER_B4_JIS_ROTATED</b></td><td>B4 (JIS) Rotated 364 x 257 mm</td></tr><tr><td><b>DMPAPER_B5_JIS_ROTATED</b></td><td>B5 (JIS) Rotated 257 x 182 mm</td></tr><tr><td><b>DMPAPER_JAPANESE_POSTCARD_ROTATED</b></td><td>Japanese Postcard Rotated 148 x 100 mm</td></tr><tr><td><b>DMPAPER_DBL_JAPANESE_POSTCARD_ROTATED</b></td><td>Double Japanese Postcard Rotated 148 x 200 mm</td></tr><tr><td><b>DMPAPER_A6_ROTATED</b></td><td>A6 Rotated 148 x 105 mm</td></tr><tr><td><b>DMPAPER_JENV_KAKU2_ROTATED</b></td><td>Japanese Envelope Kaku #2 Rotated</td></tr><tr><td><b>DMPAPER_JENV_KAKU3_ROTATED</b></td><td>Japanese Envelope Kaku #3 Rotated</td></tr><tr><td><b>DMPAPER_JENV_CHOU3_ROTATED</b></td><td>Japanese Envelope Chou #3 Rotated</td></tr><tr><td><b>DMPAPER_JENV_CHOU4_ROTATED</b></td><td>Japanese Envelope Chou #4 Rotated</td></tr><tr><td><b>DMPAPER_B6_JIS</b></td><td>B6 (JIS) 128 x 182 mm</td></tr><tr><td><b>DMPAPER_B6_JIS_ROTATED</b></td><td>B6 (JIS) Rotated 182 x 128 mm</td></tr><tr><td><b>DMPAPER_12X11</b></td><td>12 x 11 in</td></tr><tr><td><b>DMPAPER_JENV_YOU4</b></td><td>Japanese Envelope You #4</td></tr><tr><td><b>DMPAPER_JENV_YOU4_ROTATED</b></td><td>Japanese Envelope You #4 Rotated</td></tr><tr><td><b>DMPAPER_P16K</b></td><td>PRC 16K 146 x 215 mm</td></tr><tr><td><b>DMPAPER_P32K</b></td><td>PRC 32K 97 x 151 mm</td></tr><tr><td><b>DMPAPER_P32KBIG</b></td><td>PRC 32K(Big) 97 x 151 mm</td></tr><tr><td><b>DMPAPER_PENV_1</b></td><td>PRC Envelope #1 102 x 165 mm</td></tr><tr><td><b>DMPAPER_PENV_2</b></td><td>PRC Envelope #2 102 x 176 mm</td></tr><tr><td><b>DMPAPER_PENV_3</b></td><td>PRC Envelope #3 125 x 176 mm</td></tr><tr><td><b>DMPAPER_PENV_4</b></td><td>PRC Envelope #4 110 x 208 mm</td></tr><tr><td><b>DMPAPER_PENV_5</b></td><td>PRC Envelope #5 110 x 220 mm</td></tr><tr><td><b>DMPAPER_PENV_6</b></td><td>PRC Envelope #6 120 x 230 mm</td></tr><tr><td><b>DMPAPER_PENV_7</b></td><td>PRC Envelope #7 160 x 230 mm</td></tr><tr><td><b>DMPAPER_PENV_8</b></td><td>PRC Envelope #8 120 x 309 mm</td></tr><tr><td><b>DMPAPER_PENV_9</b></td><td>PRC Envelope #9 229 x 324 mm</td></tr><tr><td><b>DMPAPER_PENV_10</b></td><td>PRC Envelope #10 324 x 458 mm</td></tr><tr><td><b>DMPAPER_P16K_ROTATED</b></td><td>PRC 16K Rotated</td></tr><tr><td><b>DMPAPER_P32K_ROTATED</b></td><td>PRC 32K Rotated</td></tr><tr><td><b>DMPAPER_P32KBIG_ROTATED</b></td><td>PRC 32K(Big) Rotated</td></tr><tr><td><b>DMPAPER_PENV_1_ROTATED</b></td><td>PRC Envelope #1 Rotated 165 x 102 mm</td></tr><tr><td><b>DMPAPER_PENV_2_ROTATED</b></td><td>PRC Envelope #2 Rotated 176 x 102 mm</td></tr><tr><td><b>DMPAPER_PENV_3_ROTATED</b></td><td>PRC Envelope #3 Rotated 176 x 125 mm</td></tr><tr><td><b>DMPAPER_PENV_4_ROTATED</b></td><td>PRC Envelope #4 Rotated 208 x 110 mm</td></tr><tr><td><b>DMPAPER_PENV_5_ROTATED</b></td><td>PRC Envelope #5 Rotated 220 x 110 mm</td></tr><tr><td><b>DMPAPER_PENV_6_ROTATED</b></td><td>PRC Envelope #6 Rotated 230 x 120 mm</td></tr><tr><td><b>DMPAPER_PENV_7_ROTATED</b></td><td>PRC Envelope #7 Rotated 230 x 160 mm</td></tr><tr><td><b>DMPAPER_PENV_8_ROTATED</b></td><td>PRC Envelope #8 Rotated 309 x 120 mm</td></tr><tr><td><b>DMPAPER_PENV_9_ROTATED</b></td><td>PRC Envelope #9 Rotated 324 x 229 mm</td></tr><tr><td><b>DMPAPER_PENV_10_ROTATED</b></td><td>PRC Envelope #10 Rotated 458 x 324 mm</td></tr></table></div></para>
            /// </summary>
            internal short dmPaperSize;

            /// <summary>
            /// <para>The length of the paper to print on (that is, the paper feed direction), in tenths of a millimeter. This member is used only if the <b>dmPaperSize</b> member is set to <b>DMPAPER_USER</b>.</para>
            /// </summary>
            internal short dmPaperLength;

            /// <summary>
            /// <para>The width of the paper to print on (that is, the paper feed direction), in tenths of a millimeter. This member is used only if the <b>dmPaperSize</b> member is set to <b>DMPAPER_USER</b>.</para>
            /// </summary>
            internal short dmPaperWidth;

            /// <summary>
            /// <para>The factor by which the printed output is to be scaled. The apparent page size is scaled from the physical page size by a factor of dmScale / 100. For example, a letter-sized page with a dmScale value of 50 would contain as much data as a page of 17 by 22 inches because the output text and graphics would be half their original height and width.</para>
            /// </summary>
            internal short dmScale;

            /// <summary>
            /// <para>For printer drivers, the number of copies printed if the printing device supports multiple-page copies</para>
            /// </summary>
            internal short dmCopies;

            /// <summary>
            /// <para>The default paper source</para>
            /// </summary>
            internal short dmDefaultSource;

            /// <summary>
            /// <para>Specifies the printer resolution.</para>
            /// </summary>
            internal short dmPrintQuality;
        }

        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
        internal struct _Anonymous2_e__Struct
        {
            /// <summary>
            /// <para>For display drivers, the position in device units of the destination rectangle's upper-left corner relative to the screen.</para>
            /// </summary>
            internal POINTL dmPosition;

            /// <summary>
            /// <para>This member also can be one of the following predefined values:</para>
            /// <para><div class="tablediv"><table class="classTable"><tr><th>Value</th><th>Meaning</th></tr><tr><td><b>DMDO_DEFAULT</b></td><td>Default--landscape</td></tr><tr><td><b>DMDO_90</b></td><td>90 degrees clockwise rotation</td></tr><tr><td><b>DMDO_180</b></td><td>180 clockwise rotation</td></tr><tr><td><b>DMDO_270</b></td><td>270 degrees clockwise rotation</td></tr></table></div></para>
            /// </summary>
            internal DEVMODE_DISPLAY_ORIENTATION dmDisplayOrientation;

            /// <summary>
            /// <para>This member also can be one of the following predefined values:</para>
            /// <para><div class="tablediv"><table class="classTable"><tr><th>Value</th><th>Meaning</th></tr><tr><td><b>DMDFO_DEFAULT</b></td><td>Treat the geometric display surface as an actual rectangular surface.</td></tr><tr><td><b>DMDFO_CENTER</b></td><td>Treat the geometric display surface as a virtual display surface larger than the physical display surface. The displayable part of the virtual surface is a centered rectangle the same size as the geometric display surface. The stretch methodology nonlinearly enlarges one or more parts of an image. The center methodology extracts some part of a larger image when blitting. For specifics, see <b>StretchBlt</b>.</td></tr></table></div></para>
            /// </summary>
            internal DEVMODE_DISPLAY_FIXED_OUTPUT dmDisplayFixedOutput;
        }
    }

    [StructLayout(LayoutKind.Explicit)]
    [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
    internal struct _Anonymous2_e__Union
    {
        [FieldOffset(0)]
        internal uint dmDisplayFlags;

        [FieldOffset(0)]
        internal uint dmNup;
    }
}
