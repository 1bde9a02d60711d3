/*
 * Turns RMS values into a 0–1 meter Level. Report, callable from any thread, keeps the loudest
 * value since the last tick under a lock. A 30 Hz dispatcher timer takes and clears that peak,
 * then moves Level toward it, rising at once and falling linearly.
 */
using System;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using Common;

namespace Dalvator;

public sealed partial class AudioLevelMeter : ObservableObject, IDisposable
{
    private const double RefreshRateHz = 30.0;

    private const double MeterFloorDb = -50.0;

    private const double SilenceFloorRms = 0.00001;

    private const double ReleaseSeconds = 0.4;

    /// <summary>
    /// One full-scale fall spread over ReleaseSeconds at RefreshRateHz: 1 / (0.4 × 30) = 1/12 ≈
    /// 0.0833 per tick.
    /// </summary>
    private const double ReleasePerTick = 0.08333333333333333;

    private readonly DispatcherTimer timer;

    [ObservableProperty]
    private double level;

    private readonly object syncRoot = new object();

    private double peak;

    [UIThread]
    public AudioLevelMeter(Dispatcher dispatcher)
    {
        timer = new DispatcherTimer(DispatcherPriority.Normal, dispatcher)
        {
            Interval = TimeSpan.FromSeconds(0.03333333333333333)
        };
        timer.Tick += TimerTickHandler;
        timer.Start();
    }

    [AnyThread]
    public void Report(float rms)
    {
        double num = NormalizeRms(rms);
        lock (syncRoot)
        {
            if (num > peak)
            {
                peak = num;
            }
        }
    }

    private void TimerTickHandler(object sender, EventArgs e)
    {
        double target;
        lock (syncRoot)
        {
            target = peak;
            peak = 0.0;
        }
        Level = ApplyAttackRelease(Level, target);
    }

    private static double NormalizeRms(float rms)
    {
        double value = Math.Max(rms, 0.00001);
        // Maps decibels so -50 dB gives 0 and 0 dB gives 1; e.g. rms 0.1 is -20 dB, and (-20 + 50)
        // / 50 = 0.6.
        return MathEx.Clamp((20.0 * Math.Log10(value) + 50.0) / 50.0, 0.0, 1.0);
    }

    private static double ApplyAttackRelease(double current, double target)
    {
        if (target >= current)
        {
            return target;
        }
        // Falls by at most one step but never below target: from 0.6 toward 0.55 gives 0.55,
        // toward 0.2 gives about 0.517.
        double num = current - ReleasePerTick;
        return Math.Max(num, target);
    }

    [UIThread]
    public void Dispose()
    {
        timer.Stop();
        timer.Tick -= TimerTickHandler;
    }
}
