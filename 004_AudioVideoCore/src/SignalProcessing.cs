using System;
using System.Numerics;

namespace AudioVideoCore
{
    /// <summary>
    /// The fixed-point signal processing helpers the VAD uses.
    /// </summary>
    static class SignalProcessing
    {
        /// <summary>
        /// Divides a 32-bit number by a 16-bit one. A zero denominator gives int.MaxValue.
        /// </summary>
        public static int DivW32W16(int num, short den) => den != 0 ? num / den : int.MaxValue;

        /// <summary>
        /// Returns the number of left shifts that normalize <paramref name="a"/> (0 for 0).
        /// </summary>
        public static int NormW32(int a) => a == 0 ? 0 : BitOperations.LeadingZeroCount((uint)(a < 0 ? ~a : a)) - 1;

        /// <summary>
        /// Returns the number of left shifts that normalize the unsigned <paramref name="a"/> (0 for 0).
        /// </summary>
        public static int NormU32(uint a) => a == 0 ? 0 : BitOperations.LeadingZeroCount(a);

        public static int GetSizeInBits(uint n) => 32 - BitOperations.LeadingZeroCount(n);

        /// <summary>
        /// Returns the right shift that keeps a sum of <paramref name="times"/> squares of the
        /// largest sample from overflowing 32 bits.
        /// </summary>
        public static int GetScalingSquare(ReadOnlySpan<short> in_vector, int times)
        {
            int nbits = GetSizeInBits((uint)times);
            short smax = -1;
            foreach (short s in in_vector)
            {
                // As in the original, -32768 stays negative and is not counted.
                short sabs = s > 0 ? s : (short)-s;
                if (sabs > smax)
                    smax = sabs;
            }
            int t = NormW32(smax * smax);
            if (smax == 0)
                return 0;
            return t > nbits ? 0 : nbits - t;
        }

        /// <summary>
        /// Returns the energy of <paramref name="vector"/>, right-shifted by <paramref name="scale_factor"/>.
        /// </summary>
        public static int Energy(ReadOnlySpan<short> vector, out int scale_factor)
        {
            int en = 0;
            int scaling = GetScalingSquare(vector, vector.Length);
            foreach (short s in vector)
                en += (s * s) >> scaling;
            scale_factor = scaling;
            return en;
        }
    }
}
