/*
 * Decides when a speech-activity warning should show, with hysteresis. The warning turns on while
 * speech is active, once at least one second has passed since it was last hidden. It turns off
 * after three seconds of continuous inactivity. State is re-evaluated only inside Report, under a
 * lock, and WarningDesiredChanged is raised after the lock is released.
 */
using System;
using System.Diagnostics;

namespace Dalvator;

[AnyThread]
internal sealed class SpeechActivityMonitor
{
    private const int LingerSeconds = 3;
    private const int MinHiddenSeconds = 1;

    private readonly object syncRoot = new object();

    private bool speechActive;
    private long speechActiveChangeTimestamp;

    private bool warningDesired;
    private long warningHiddenTimestamp;

    public bool WarningDesired
    {
        get
        {
            lock (syncRoot)
            {
                return warningDesired;
            }
        }
    }

    public event EventHandler WarningDesiredChanged;

    public void Report(bool isActive)
    {
        bool flag;
        lock (syncRoot)
        {
            long timestamp = Stopwatch.GetTimestamp();
            if (isActive != speechActive)
            {
                speechActive = isActive;
                speechActiveChangeTimestamp = timestamp;
            }
            bool flag2 = warningDesired;
            if (warningDesired)
            {
                // Hiding waits for a Report call; silence starting at 0 s hides the warning on the
                // first report at or after 3 s.
                if (!speechActive && timestamp - speechActiveChangeTimestamp >= 3L * Stopwatch.Frequency)
                {
                    flag2 = false;
                }
            }
            else if (speechActive && timestamp - warningHiddenTimestamp >= Stopwatch.Frequency)
            {
                flag2 = true;
            }
            flag = flag2 != warningDesired;
            if (flag)
            {
                warningDesired = flag2;
                if (!flag2)
                {
                    warningHiddenTimestamp = timestamp;
                }
            }
        }
        if (flag)
        {
            this.WarningDesiredChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public void Reset()
    {
        lock (syncRoot)
        {
            speechActive = false;
            speechActiveChangeTimestamp = 0L;
            warningDesired = false;
            // Stamping now keeps the warning off for one second after a reset.
            warningHiddenTimestamp = Stopwatch.GetTimestamp();
        }
    }
}
