/*
 * Tracks, for each channel, the 16 smallest recent feature values and their ages in a sorted
 * window stored in the core's index_vector and low_value_vector. It then blends a low entry of
 * that window into mean_value as a slowly tracked minimum. Each call first ages every entry and
 * drops any that reach age 100, then inserts the new value in sorted order, then updates the
 * smoothed estimate using frame_counter.
 */
using static AudioVideoCore.SignalProcessing;

namespace AudioVideoCore
{
    static class VadSp
    {
        /// <summary>
        /// Q15 weights on the previous mean: about 0.2 when the estimate falls and about 0.99 when
        /// it rises, so it drops quickly and climbs slowly.
        /// </summary>
        const short kSmoothingDown = 6553;
        const short kSmoothingUp = 32439;

        /// <summary>
        /// Updates the mean estimate in a given channel and returns the updated mean estimate.
        /// </summary>
        public static short FindMinimum(VadCore self, short feature_value, int channel)
        {
            const short kStdMax = 1600;
            const int kMaxResolution = 16;

            short[] index_vector = self.index_vector;
            short[] low_value_vector = self.low_value_vector;
            // Each channel owns 16 consecutive slots; for channel 2, p is 32 and the slots run
            // from 32 to 47.
            int p = channel << 4;
            // Stays -1 when the value is not below the largest stored value, and then nothing is
            // inserted.
            int position = -1;
            // Used only on the first frame, when frame_counter is 0, and then tmp16 stays 0, so
            // the mean is pulled almost fully to 1600.
            short alpha = kStdMax;
            short tmp16 = 0;

            int i;
            // Each value in |low_value_vector| gets one frame older; values that reached age 100 are removed.
            for (i = 0; i < kMaxResolution; i++)
            {
                if (index_vector[p + i] != 100)
                {
                    index_vector[p + i]++;
                }
                else
                {
                    for (int j = i; j < kMaxResolution - 1; j++)
                    {
                        low_value_vector[p + j] =
                            low_value_vector[p + j + 1];
                        index_vector[p + j] =
                            index_vector[p + j + 1];
                    }
                    // The freed last slot gets a large placeholder value so that any real feature
                    // value sorts below it.
                    index_vector[p + 15] = 101;
                    low_value_vector[p + 15] = 10000;
                }
            }

            // Find the position in |low_value_vector| where the feature value fits (find the upper part).
            if (feature_value < low_value_vector[p + 7])
            {
                // Binary search over the sorted window using strict comparisons, so a value equal
                // to a stored one is placed after it.
                if (feature_value < low_value_vector[p + 3])
                {
                    if (feature_value < low_value_vector[p + 1])
                    {
                        position = feature_value < low_value_vector[p + 0]
                            ? 0 : 1;
                    }
                    else if (feature_value < low_value_vector[p + 2])
                    {
                        position = 2;
                    }
                    else
                    {
                        position = 3;
                    }
                }
                else if (feature_value < low_value_vector[p + 5])
                {
                    position = feature_value < low_value_vector[p + 4]
                        ? 4 : 5;
                }
                else if (feature_value < low_value_vector[p + 6])
                {
                    position = 6;
                }
                else
                {
                    position = 7;
                }
            }
            else if (feature_value < low_value_vector[p + 15])
            {
                if (feature_value < low_value_vector[p + 11])
                {
                    if (feature_value < low_value_vector[p + 9])
                    {
                        position = feature_value < low_value_vector[p + 8]
                            ? 8 : 9;
                    }
                    else if (feature_value < low_value_vector[p + 10])
                    {
                        position = 10;
                    }
                    else
                    {
                        position = 11;
                    }
                }
                else if (feature_value < low_value_vector[p + 13])
                {
                    position = feature_value < low_value_vector[p + 12]
                        ? 12 : 13;
                }
                else if (feature_value < low_value_vector[p + 14])
                {
                    position = 14;
                }
                else
                {
                    position = 15;
                }
            }

            // If we have a new small value, put it in the correct position and shift larger values up.
            if (position > -1)
            {
                // Shifts larger entries up one slot; the old slot 15 is dropped.
                for (i = kMaxResolution - 1; i > position; i--)
                {
                    low_value_vector[p + i] =
                        low_value_vector[p + i - 1];
                    index_vector[p + i] =
                        index_vector[p + i - 1];
                }
                low_value_vector[p + position] = feature_value;
                index_vector[p + position] = 1;
            }

            // Smooth the median-value.
            if (self.frame_counter > 2)
            {
                // After more than two frames, the third smallest value is used instead of the
                // minimum, so one outlier cannot drag the estimate down.
                alpha = low_value_vector[p + 2];
            }
            else if (self.frame_counter > 0)
            {
                alpha = low_value_vector[p + 0];
            }
            if (self.frame_counter > 0)
            {
                if (alpha < self.mean_value[channel])
                {
                    tmp16 = kSmoothingDown;
                }
                else
                {
                    tmp16 = kSmoothingUp;
                }
            }

            // The weights (tmp16 + 1) and (32767 - tmp16) sum to 32768, and the added 16384 rounds
            // the Q15 result. For example, with mean 1000, alpha 500 and tmp16 6553, the sum is
            // 6,554,000 + 13,107,000 + 16,384 = 19,677,384, and shifting it right by 15 gives 600.
            int tmp32 = (tmp16 + 1) * self.mean_value[channel];
            tmp32 += (short.MaxValue - tmp16) * alpha;
            tmp32 += 16384;
            self.mean_value[channel] = (short)(tmp32 >> 15);

            return self.mean_value[channel];
        }
    }
}
