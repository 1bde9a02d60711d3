using System.Runtime.InteropServices;
using Windows.Win32.Media.Audio;

namespace Windows.Win32.Media.KernelStreaming;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal partial struct WAVEFORMATEXTENSIBLE
{
    internal WAVEFORMATEX Format;
    internal _Samples_e__Union Samples;
    internal uint dwChannelMask;
    internal global::System.Guid SubFormat;

    [StructLayout(LayoutKind.Explicit, Pack = 1)]
    internal partial struct _Samples_e__Union
    {
        [FieldOffset(0)]
        internal ushort wValidBitsPerSample;

        [FieldOffset(0)]
        internal ushort wSamplesPerBlock;

        [FieldOffset(0)]
        internal ushort wReserved;
    }
}

[Guid("00000001-0000-0010-8000-00AA00389B71")]
internal partial struct KSDATAFORMAT_SUBTYPE_PCM
{
}
