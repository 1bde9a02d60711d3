using System.Runtime.CompilerServices;
using static AudioVideoCore.SignalProcessing;

namespace AudioVideoCore
{
    static class VadGmm
    {
        /// <summary>
        /// Cutoff for the Q9 term computed below. At or above it, the exponential is treated as
        /// underflowed and the probability is zero.
        /// </summary>
        const int kCompVar = 22005;
        const short kLog2Exp = 5909; // log2(exp(1)) in Q12.

        /// <summary>
        /// Returns the probability of the Gaussian with the given parameters and sets <paramref name="delta"/> to constant part value.
        /// </summary>
        public static int GaussianProbability(short input, short mean, short std, out short delta)
        {
            short tmp16_1;
            short tmp16_2;
            short probability;

            // 131072 is 2^17. Adding half of std makes the division round to nearest instead of
            // down.
            int tmp32_1 = 131072 + (std >> 1);
            short invStd = (short)DivW32W16(tmp32_1, std); // 1 / StdB in Q10.
            tmp16_1 = (short)(invStd >> 2); // 1 / StdB in Q12.
            tmp16_2 = (short)((tmp16_1 * tmp16_1) >> 2); // 1 / StdB ^ 2 Q12.
            tmp16_1 = (short)((input << 3) - mean); // Input minus Mean in Q7
            // (Q19 >> 12 == Q7)
            delta = (short)((tmp16_2 * tmp16_1) >> 10);
            tmp32_1 = (delta * tmp16_1) >> 9;

            // Calculate the exponent function.This value can be approximated as follows:
            // For x = [-2^15, 0] the exponent can be approximated by 2^(x / (2^10)),
            // which can be calculated faster than taking the actual exponent.
            // In addition, log2(e) * 2 ^ 10 = 1477
            if (tmp32_1 < kCompVar)
            {
                // Calculate "-tmp32_1 * kLog2Exp", with tmp32_1 in Q9 and kLog2Exp in Q12;
                // the result is in Q19.
                tmp16_1 = (short)((kLog2Exp * tmp32_1) >> 12);
                tmp16_1 = (short)-tmp16_1;

                // Calculate 2^(tmp16_1 / 2^10). The value will be in Q15.
                probability = (short)(0x400 | (tmp16_1 & 0x03FF));
                // XOR with 0xFFFF gives the 16-bit complement, -tmp16_1 - 1. After the shift and
                // the +1, this is the integer part of the negative exponent, used as a right
                // shift. Example: tmp16_1 = -2048 gives 1024 >> 2 = 256.
                tmp16_1 = (short)(tmp16_1 ^ 0xFFFF);
                tmp16_1 >>= 10;
                tmp16_1 += 1;
                probability >>= tmp16_1;
            }
            else
                probability = 0;

            return invStd * probability;
        }
    }
}
