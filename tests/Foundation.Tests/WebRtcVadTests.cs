using System;
using System.Linq;
using AudioVideoCore;
using Xunit;

namespace Foundation.Tests;

public class WebRtcVadTests
{
    /// <summary>
    /// Runs one second of 10 ms frames at 8 kHz through a mode 3 VAD and returns the decisions.
    /// </summary>
    static bool[] Run(Func<int, short> sample)
    {
        var vad = new WebRtcVad();
        vad.SetMode(3);
        var frame = new short[80];
        var decisions = new bool[100];
        for (int f = 0; f < decisions.Length; f++)
        {
            for (int i = 0; i < frame.Length; i++)
                frame[i] = sample(f * frame.Length + i);
            decisions[f] = vad.ProcessFrame(frame);
        }
        return decisions;
    }

    [Fact]
    public void LoudVoicedSignalIsSpeech()
    {
        // 150 Hz harmonics with formant-like peaks near 500, 1500 and 2500 Hz.
        var decisions = Run(n =>
        {
            double s = 0;
            for (int h = 1; h * 150 < 3800; h++)
            {
                double fq = h * 150;
                double a = Math.Exp(-Math.Pow((fq - 500) / 200, 2)) + 0.5 * Math.Exp(-Math.Pow((fq - 1500) / 250, 2))
                    + 0.25 * Math.Exp(-Math.Pow((fq - 2500) / 300, 2)) + 0.05;
                s += a * Math.Sin(2 * Math.PI * fq * n / 8000);
            }
            return (short)(s * 4000);
        });
        Assert.True(decisions.Skip(10).Count(d => d) > 80, string.Concat(decisions.Select(d => d ? '1' : '0')));
    }

    [Fact]
    public void DigitalSilenceIsNotSpeech()
    {
        Assert.DoesNotContain(true, Run(_ => 0));
    }

    [Fact]
    public void InvalidModeIsRefused()
    {
        Assert.Throws<ArgumentOutOfRangeException>(() => new WebRtcVad().SetMode(4));
    }
}
