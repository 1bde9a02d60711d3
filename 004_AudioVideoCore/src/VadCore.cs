using System;
using static AudioVideoCore.SignalProcessing;

namespace AudioVideoCore
{
    /// <summary>
    /// The VAD state and decision at 8 kHz: the log energies of six frequency bands are scored
    /// against Gaussian mixture models of noise and speech, which adapt to the signal.
    /// </summary>
    sealed class VadCore
    {
        const int kNumChannels = 6; // Number of frequency bands (channels).
        const int kNumGaussians = 2; // Number of Gaussians per channel in the GMM.
        const int kTableSize = kNumChannels * kNumGaussians;
        const int kMinEnergy = 10; // Minimum energy required to trigger audio signal.

        static readonly short[] kSpectrumWeight = { 6, 8, 10, 12, 14, 16 };
        const short kNoiseUpdateConst = 655; // Q15
        const short kSpeechUpdateConst = 6554; // Q15
        const short kBackEta = 154; // Q8
        // Minimum difference between the two models, Q5.
        static readonly short[] kMinimumDifference = { 544, 544, 576, 576, 576, 576 };
        // Upper limit of the mean value of the speech model, Q7.
        static readonly short[] kMaximumSpeech = { 11392, 11392, 11520, 11520, 11520, 11520 };
        // Minimum value of the speech means, per Gaussian.
        static readonly short[] kMinimumMean = { 640, 768 };
        // Upper limit of the mean value of the noise model, Q7.
        static readonly short[] kMaximumNoise = { 9216, 9088, 8960, 8832, 8704, 8576 };
        // Start values of the Gaussian models, Q7: first the six channels' first Gaussians, then their second.
        static readonly short[] kNoiseDataWeights = { 34, 62, 72, 66, 53, 25, 94, 66, 56, 62, 75, 103 };
        static readonly short[] kSpeechDataWeights = { 48, 82, 45, 87, 50, 47, 80, 46, 83, 41, 78, 81 };
        static readonly short[] kNoiseDataMeans = { 6738, 4892, 7065, 6715, 6771, 3369, 7646, 3863, 7820, 7266, 5020, 4362 };
        static readonly short[] kSpeechDataMeans = { 8306, 10085, 10078, 11823, 11843, 6309, 9473, 9571, 10879, 7581, 8180, 7483 };
        static readonly short[] kNoiseDataStds = { 378, 1064, 493, 582, 688, 593, 474, 697, 475, 688, 421, 455 };
        static readonly short[] kSpeechDataStds = { 555, 505, 567, 524, 585, 1231, 509, 828, 492, 1540, 1079, 850 };

        const short kMaxSpeechFrames = 6; // Maximum number of counted speech frames in a row.
        const short kMinStd = 384; // Minimum standard deviation of both speech and noise.
        const int kDefaultMode = 0;

        // Per mode (0 quality, 1 low bitrate, 2 aggressive, 3 very aggressive), for 10, 20 and 30 ms frames.
        static readonly short[][] kOverHangMax1 = [[8, 4, 3], [8, 4, 3], [6, 3, 2], [6, 3, 2]];
        static readonly short[][] kOverHangMax2 = [[14, 7, 5], [14, 7, 5], [9, 5, 3], [9, 5, 3]];
        static readonly short[][] kLocalThreshold = [[24, 21, 24], [37, 32, 37], [82, 78, 82], [94, 94, 94]];
        static readonly short[][] kGlobalThreshold = [[57, 48, 57], [100, 80, 100], [285, 260, 285], [1100, 1050, 1100]];

        // Constants of the filter bank.
        const short kLogConst = 24660; // 160*log10(2) in Q9.
        const short kLogEnergyIntPart = 14336; // 14 in Q10.
        static readonly short[] kHpZeroCoefs = { 6631, -13262, 6631 }; // Q14
        static readonly short[] kHpPoleCoefs = { 16384, -7756, 5620 }; // Q14
        static readonly short[] kAllPassCoefsQ15 = { 20972, 5571 }; // Upper 0.64, lower 0.17.
        static readonly short[] kOffsetVector = { 368, 368, 272, 176, 176, 176 }; // Adjustment for the division by two in SplitFilter.

        readonly short[] noise_means = new short[kTableSize];
        readonly short[] speech_means = new short[kTableSize];
        readonly short[] noise_stds = new short[kTableSize];
        readonly short[] speech_stds = new short[kTableSize];
        internal int frame_counter;
        short over_hang;
        short num_of_speech;
        internal readonly short[] index_vector = new short[16 * kNumChannels];
        internal readonly short[] low_value_vector = new short[16 * kNumChannels];
        internal readonly short[] mean_value = new short[kNumChannels];
        readonly short[] upper_state = new short[5];
        readonly short[] lower_state = new short[5];
        readonly short[] hp_filter_state = new short[4];
        int mode;

        public VadCore()
        {
            Init();
        }

        /// <summary>
        /// Restores the initial models and states and the default mode.
        /// </summary>
        public void Init()
        {
            frame_counter = 0;
            over_hang = 0;
            num_of_speech = 0;
            kNoiseDataMeans.CopyTo(noise_means, 0);
            kSpeechDataMeans.CopyTo(speech_means, 0);
            kNoiseDataStds.CopyTo(noise_stds, 0);
            kSpeechDataStds.CopyTo(speech_stds, 0);
            Array.Fill(low_value_vector, (short)10000);
            Array.Clear(index_vector);
            Array.Clear(upper_state);
            Array.Clear(lower_state);
            Array.Clear(hp_filter_state);
            Array.Fill(mean_value, (short)1600);
            SetMode(kDefaultMode);
        }

        /// <summary>
        /// Sets the aggressiveness mode (0 to 3). Returns 0, or -1 for an invalid mode.
        /// </summary>
        public int SetMode(int mode)
        {
            if (mode < 0 || mode > 3)
                return -1;
            this.mode = mode;
            return 0;
        }

        /// <summary>
        /// Returns 0 for no speech, 1 for speech, and 3 or more for a frame kept as speech by the hangover.
        /// </summary>
        public int CalcVad8khz(ReadOnlySpan<short> speech_frame)
        {
            Span<short> feature_vector = stackalloc short[kNumChannels];
            short total_power = CalculateFeatures(speech_frame, feature_vector);
            return GmmProbability(feature_vector, total_power, speech_frame.Length);
        }

        /// <summary>
        /// Adds <paramref name="offset"/> to the channel's means in <paramref name="data"/> and returns their weighted sum.
        /// </summary>
        static int WeightedAverage(short[] data, int channel, short offset, short[] weights)
        {
            int weighted_average = 0;
            for (int k = 0; k < kNumGaussians; k++)
            {
                int i = channel + k * kNumChannels;
                data[i] += offset;
                weighted_average += data[i] * weights[i];
            }
            return weighted_average;
        }

        /// <summary>
        /// Tests noise against speech with the GMMs (a local test per channel and a weighted global
        /// one), updates the models by the decision, and applies the hangover.
        /// </summary>
        short GmmProbability(ReadOnlySpan<short> features, short total_power, int frame_length)
        {
            int f = frame_length == 80 ? 0 : frame_length == 160 ? 1 : 2;
            short overhead1 = kOverHangMax1[mode][f];
            short overhead2 = kOverHangMax2[mode][f];
            short individualTest = kLocalThreshold[mode][f];
            short totalTest = kGlobalThreshold[mode][f];
            short vadflag = 0;

            if (total_power > kMinEnergy)
            {
                Span<short> deltaN = stackalloc short[kTableSize];
                Span<short> deltaS = stackalloc short[kTableSize];
                Span<short> ngprvec = stackalloc short[kTableSize]; // Conditional probabilities, Q14.
                Span<short> sgprvec = stackalloc short[kTableSize];
                Span<int> noise_probability = stackalloc int[kNumGaussians];
                Span<int> speech_probability = stackalloc int[kNumGaussians];
                int sum_log_likelihood_ratios = 0;

                for (int channel = 0; channel < kNumChannels; channel++)
                {
                    int h0_test = 0, h1_test = 0; // Q27
                    for (int k = 0; k < kNumGaussians; k++)
                    {
                        int gaussian = channel + k * kNumChannels;
                        noise_probability[k] = kNoiseDataWeights[gaussian] * VadGmm.GaussianProbability(features[channel],
                            noise_means[gaussian], noise_stds[gaussian], out deltaN[gaussian]);
                        h0_test += noise_probability[k];
                        speech_probability[k] = kSpeechDataWeights[gaussian] * VadGmm.GaussianProbability(features[channel],
                            speech_means[gaussian], speech_stds[gaussian], out deltaS[gaussian]);
                        h1_test += speech_probability[k];
                    }

                    // log2(h1_test / h0_test) approximated by the difference of the normalizing shifts.
                    int shifts_h0 = h0_test == 0 ? 31 : NormW32(h0_test);
                    int shifts_h1 = h1_test == 0 ? 31 : NormW32(h1_test);
                    short log_likelihood_ratio = (short)(shifts_h0 - shifts_h1);
                    sum_log_likelihood_ratios += log_likelihood_ratio * kSpectrumWeight[channel];

                    // Local decision.
                    if ((log_likelihood_ratio << 2) > individualTest)
                        vadflag = 1;

                    // Probabilities of each Gaussian, used to update the models.
                    short h0 = (short)(h0_test >> 12); // Q15
                    if (h0 > 0)
                    {
                        ngprvec[channel] = (short)DivW32W16((noise_probability[0] & ~0xFFF) << 2, h0); // Q29 / Q15 = Q14
                        ngprvec[channel + kNumChannels] = (short)(16384 - ngprvec[channel]);
                    }
                    else
                        ngprvec[channel] = 16384;

                    short h1 = (short)(h1_test >> 12);
                    if (h1 > 0)
                    {
                        sgprvec[channel] = (short)DivW32W16((speech_probability[0] & ~0xFFF) << 2, h1);
                        sgprvec[channel + kNumChannels] = (short)(16384 - sgprvec[channel]);
                    }
                }

                // Global decision.
                if (sum_log_likelihood_ratios >= totalTest)
                    vadflag = 1;

                // Update the model parameters.
                short maxspe = 12800;
                for (int channel = 0; channel < kNumChannels; channel++)
                {
                    // Minimum of the recent features, for the long-term correction, Q4.
                    short feature_minimum = VadSp.FindMinimum(this, features[channel], channel);

                    int noise_global_mean = WeightedAverage(noise_means, channel, 0, kNoiseDataWeights);
                    short tmp1_s16 = (short)(noise_global_mean >> 6); // Q8
                    short tmp_s16;

                    for (int k = 0; k < kNumGaussians; k++)
                    {
                        int gaussian = channel + k * kNumChannels;
                        short nmk = noise_means[gaussian];
                        short smk = speech_means[gaussian];
                        short nsk = noise_stds[gaussian];
                        short ssk = speech_stds[gaussian];

                        // The noise means follow the frame only when it is noise.
                        short nmk2 = nmk;
                        if (vadflag == 0)
                        {
                            short delt = (short)((ngprvec[gaussian] * deltaN[gaussian]) >> 11); // Q14
                            nmk2 = (short)(nmk + (short)((delt * kNoiseUpdateConst) >> 22)); // Q7
                        }

                        // Long-term correction toward the minimum, kept within bounds.
                        short ndelt = (short)((feature_minimum << 4) - tmp1_s16); // Q8
                        short nmk3 = (short)(nmk2 + (short)((ndelt * kBackEta) >> 9)); // Q7
                        tmp_s16 = (short)((k + 5) << 7);
                        if (nmk3 < tmp_s16)
                            nmk3 = tmp_s16;
                        tmp_s16 = (short)((72 + k - channel) << 7);
                        if (nmk3 > tmp_s16)
                            nmk3 = tmp_s16;
                        noise_means[gaussian] = nmk3;

                        if (vadflag != 0)
                        {
                            // Speech mean.
                            short delt = (short)((sgprvec[gaussian] * deltaS[gaussian]) >> 11); // Q14
                            tmp_s16 = (short)((delt * kSpeechUpdateConst) >> 21); // Q8
                            short smk2 = (short)(smk + ((tmp_s16 + 1) >> 1)); // Q7, rounded.
                            short maxmu = (short)(maxspe + 640);
                            if (smk2 < kMinimumMean[k])
                                smk2 = kMinimumMean[k];
                            if (smk2 > maxmu)
                                smk2 = maxmu;
                            speech_means[gaussian] = smk2;

                            // Speech standard deviation, by 0.025 of the gradient.
                            tmp_s16 = (short)(features[channel] - (short)((smk + 4) >> 3)); // Q4
                            int tmp2_s32 = ((deltaS[gaussian] * tmp_s16) >> 3) - 4096; // Q12
                            tmp_s16 = (short)(sgprvec[gaussian] >> 2);
                            tmp2_s32 = (tmp_s16 * tmp2_s32) >> 4; // Q20
                            if (tmp2_s32 > 0)
                                tmp_s16 = (short)DivW32W16(tmp2_s32, (short)(ssk * 10)); // Q13
                            else
                                tmp_s16 = (short)-(short)DivW32W16(-tmp2_s32, (short)(ssk * 10));
                            tmp_s16 += 128; // Rounding.
                            ssk += (short)(tmp_s16 >> 8); // Q7
                            if (ssk < kMinStd)
                                ssk = kMinStd;
                            speech_stds[gaussian] = ssk;
                        }
                        else
                        {
                            // Noise standard deviation, by about 0.001 of the gradient.
                            tmp_s16 = (short)(features[channel] - (nmk >> 3)); // Q4
                            int tmp1_s32 = ((deltaN[gaussian] * tmp_s16) >> 3) - 4096; // Q12
                            tmp_s16 = (short)((ngprvec[gaussian] + 2) >> 2);
                            tmp1_s32 = (tmp_s16 * tmp1_s32) >> 14; // Q20
                            if (tmp1_s32 > 0)
                                tmp_s16 = (short)DivW32W16(tmp1_s32, nsk); // Q13
                            else
                                tmp_s16 = (short)-(short)DivW32W16(-tmp1_s32, nsk);
                            tmp_s16 += 32; // Rounding.
                            nsk += (short)(tmp_s16 >> 6); // Q7
                            if (nsk < kMinStd)
                                nsk = kMinStd;
                            noise_stds[gaussian] = nsk;
                        }
                    }

                    // Separate the models if they are too close.
                    noise_global_mean = WeightedAverage(noise_means, channel, 0, kNoiseDataWeights); // Q14
                    int speech_global_mean = WeightedAverage(speech_means, channel, 0, kSpeechDataWeights);
                    short diff = (short)((short)(speech_global_mean >> 9) - (short)(noise_global_mean >> 9)); // Q5
                    if (diff < kMinimumDifference[channel])
                    {
                        tmp_s16 = (short)(kMinimumDifference[channel] - diff);
                        tmp1_s16 = (short)((13 * tmp_s16) >> 2); // ~0.8 of it, Q7.
                        short tmp2_s16 = (short)((3 * tmp_s16) >> 2); // ~0.2 of it, Q7.
                        speech_global_mean = WeightedAverage(speech_means, channel, tmp1_s16, kSpeechDataWeights);
                        noise_global_mean = WeightedAverage(noise_means, channel, (short)-tmp2_s16, kNoiseDataWeights);
                    }

                    // Keep the speech and noise means from drifting too far.
                    maxspe = kMaximumSpeech[channel];
                    tmp_s16 = (short)(speech_global_mean >> 7);
                    if (tmp_s16 > maxspe)
                    {
                        tmp_s16 -= maxspe;
                        for (int k = 0; k < kNumGaussians; k++)
                            speech_means[channel + k * kNumChannels] -= tmp_s16;
                    }
                    tmp_s16 = (short)(noise_global_mean >> 7);
                    if (tmp_s16 > kMaximumNoise[channel])
                    {
                        tmp_s16 -= kMaximumNoise[channel];
                        for (int k = 0; k < kNumGaussians; k++)
                            noise_means[channel + k * kNumChannels] -= tmp_s16;
                    }
                }
                frame_counter++;
            }

            // Hangover: a few frames after speech still count as speech.
            if (vadflag == 0)
            {
                if (over_hang > 0)
                {
                    vadflag = (short)(2 + over_hang);
                    over_hang--;
                }
                num_of_speech = 0;
            }
            else
            {
                num_of_speech++;
                if (num_of_speech > kMaxSpeechFrames)
                {
                    num_of_speech = kMaxSpeechFrames;
                    over_hang = overhead2;
                }
                else
                    over_hang = overhead1;
            }
            return vadflag;
        }

        /// <summary>
        /// Splits the frame into six bands (80-250, 250-500, 500-1000, 1000-2000, 2000-3000 and
        /// 3000-4000 Hz), writes their log energies to <paramref name="features"/> and returns an
        /// approximate total energy.
        /// </summary>
        short CalculateFeatures(ReadOnlySpan<short> data_in, Span<short> features)
        {
            short total_energy = 0;
            // At most 240 samples: 120 after the first split, 60 after the second.
            Span<short> hp_120 = stackalloc short[120], lp_120 = stackalloc short[120];
            Span<short> hp_60 = stackalloc short[60], lp_60 = stackalloc short[60];
            int half_data_length = data_in.Length >> 1;
            int length = half_data_length;

            // Split at 2000 Hz, then the upper band at 3000 Hz.
            SplitFilter(data_in, ref upper_state[0], ref lower_state[0], hp_120, lp_120);
            SplitFilter(hp_120[..length], ref upper_state[1], ref lower_state[1], hp_60, lp_60);
            length >>= 1;
            features[5] = LogOfEnergy(hp_60[..length], kOffsetVector[5], ref total_energy);
            features[4] = LogOfEnergy(lp_60[..length], kOffsetVector[4], ref total_energy);

            // Split the lower band at 1000 Hz.
            length = half_data_length;
            SplitFilter(lp_120[..length], ref upper_state[2], ref lower_state[2], hp_60, lp_60);
            length >>= 1;
            features[3] = LogOfEnergy(hp_60[..length], kOffsetVector[3], ref total_energy);

            // Split 0-1000 Hz at 500 Hz.
            SplitFilter(lp_60[..length], ref upper_state[3], ref lower_state[3], hp_120, lp_120);
            length >>= 1;
            features[2] = LogOfEnergy(hp_120[..length], kOffsetVector[2], ref total_energy);

            // Split 0-500 Hz at 250 Hz.
            SplitFilter(lp_120[..length], ref upper_state[4], ref lower_state[4], hp_60, lp_60);
            length >>= 1;
            features[1] = LogOfEnergy(hp_60[..length], kOffsetVector[1], ref total_energy);

            // Remove 0-80 Hz from the lowest band.
            HighPassFilter(lp_60[..length], hp_filter_state, hp_120);
            features[0] = LogOfEnergy(hp_120[..length], kOffsetVector[0], ref total_energy);

            return total_energy;
        }

        /// <summary>
        /// High-pass filter with its cut-off at 80 Hz for data sampled at 500 Hz.
        /// </summary>
        static void HighPassFilter(ReadOnlySpan<short> data_in, short[] filter_state, Span<short> data_out)
        {
            for (int i = 0; i < data_in.Length; i++)
            {
                // All-zero section, Q14.
                int tmp32 = kHpZeroCoefs[0] * data_in[i];
                tmp32 += kHpZeroCoefs[1] * filter_state[0];
                tmp32 += kHpZeroCoefs[2] * filter_state[1];
                filter_state[1] = filter_state[0];
                filter_state[0] = data_in[i];

                // All-pole section, Q14.
                tmp32 -= kHpPoleCoefs[1] * filter_state[2];
                tmp32 -= kHpPoleCoefs[2] * filter_state[3];
                filter_state[3] = filter_state[2];
                filter_state[2] = (short)(tmp32 >> 14);
                data_out[i] = filter_state[2];
            }
        }

        /// <summary>
        /// All-pass filters every second sample of <paramref name="data_in"/> (Q0) into
        /// <paramref name="data_out"/> (Q(-1)); the state is in Q(-1).
        /// </summary>
        static void AllPassFilter(ReadOnlySpan<short> data_in, int data_length, short filter_coefficient, ref short filter_state, Span<short> data_out)
        {
            int state32 = filter_state << 16; // Q15
            for (int i = 0; i < data_length; i++)
            {
                int tmp32 = state32 + filter_coefficient * data_in[2 * i];
                short tmp16 = (short)(tmp32 >> 16); // Q(-1)
                data_out[i] = tmp16;
                state32 = ((data_in[2 * i] << 14) - filter_coefficient * tmp16) << 1; // Q15
            }
            filter_state = (short)(state32 >> 16);
        }

        /// <summary>
        /// Splits <paramref name="data_in"/> into an upper and a lower half band, each downsampled by 2.
        /// </summary>
        static void SplitFilter(ReadOnlySpan<short> data_in, ref short upper_state, ref short lower_state, Span<short> hp_data_out, Span<short> lp_data_out)
        {
            int half_length = data_in.Length >> 1;
            AllPassFilter(data_in, half_length, kAllPassCoefsQ15[0], ref upper_state, hp_data_out);
            AllPassFilter(data_in[1..], half_length, kAllPassCoefsQ15[1], ref lower_state, lp_data_out);
            for (int i = 0; i < half_length; i++)
            {
                short tmp_out = hp_data_out[i];
                hp_data_out[i] -= lp_data_out[i];
                lp_data_out[i] += tmp_out;
            }
        }

        /// <summary>
        /// Returns 10 * log10(energy of <paramref name="data_in"/>) in Q4 plus <paramref name="offset"/>,
        /// and adds the energy to <paramref name="total_energy"/> while that is at most kMinEnergy.
        /// </summary>
        static short LogOfEnergy(ReadOnlySpan<short> data_in, short offset, ref short total_energy)
        {
            uint energy = (uint)Energy(data_in, out int tot_rshifts);
            if (energy == 0)
                return offset;

            // Normalize the energy to 15 bits, so its log2 in Q10 is 14 plus its fraction.
            int normalizing_rshifts = 17 - NormU32(energy);
            short log2_energy = kLogEnergyIntPart;
            tot_rshifts += normalizing_rshifts;
            if (normalizing_rshifts < 0)
                energy <<= -normalizing_rshifts;
            else
                energy >>= normalizing_rshifts;
            log2_energy += (short)((energy & 0x00003FFF) >> 4);

            // kLogConst is in Q9, log2_energy in Q10 and tot_rshifts in Q0.
            short log_energy = (short)(((kLogConst * log2_energy) >> 19) + ((tot_rshifts * kLogConst) >> 9));
            if (log_energy < 0)
                log_energy = 0;
            log_energy += offset;

            if (total_energy <= kMinEnergy)
            {
                if (tot_rshifts >= 0)
                    total_energy += kMinEnergy + 1; // The energy exceeds kMinEnergy.
                else
                    total_energy += (short)(energy >> -tot_rshifts);
            }
            return log_energy;
        }
    }
}
