using System;

namespace AudioVideoCore
{
    // TEMPORARY SKELETON: being written.
    sealed class VadCore
    {
        internal readonly short[] index_vector = new short[16 * 6];
        internal readonly short[] low_value_vector = new short[16 * 6];
        internal int frame_counter;
        internal readonly short[] mean_value = new short[6];
        public void Init() => throw new NotImplementedException();
        public int SetMode(int mode) => throw new NotImplementedException();
        public int CalcVad8khz(ReadOnlySpan<short> frame) => throw new NotImplementedException();
    }
    static class SignalProcessing
    {
        public static int DivW32W16(int num, short den) => den != 0 ? num / den : int.MaxValue;
    }
}
