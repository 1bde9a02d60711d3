using System;
using System.Threading;
using Microsoft.Extensions.Logging.Abstractions;
using MouseHook;
using Windows.Win32.UI.WindowsAndMessaging;
using Xunit;

namespace Input.Tests;

public class MouseHotkeyMonitorTests
{
    const uint LeftDown = 0x201, LeftUp = 0x202, RightDown = 0x204, RightUp = 0x205;

    /// <summary>Feeds messages straight to the message handler; no hook is installed.</summary>
    sealed class Monitor : MouseHotkeyMonitor
    {
        public readonly SemaphoreSlim FiredSignal = new(0);

        public Monitor() : base(NullLogger<MouseHotkeyMonitor>.Instance)
        {
            HotkeyPressed += (_, _) => FiredSignal.Release();
        }

        /// <summary>Returns, per message, whether the hook keeps it from applications.</summary>
        public bool[] Send(params uint[] messages)
        {
            var blocked = new bool[messages.Length];
            for (int i = 0; i < messages.Length; i++)
            {
                var data = default(MSLLHOOKSTRUCT);
                blocked[i] = OnMouseMessage(messages[i], ref data);
            }
            return blocked;
        }
    }

    [Fact]
    public void FiresWhenLeftAndRightArePressedTogether()
    {
        using var monitor = new Monitor();

        Assert.Equal(new[] { false, false, false }, monitor.Send(LeftDown, LeftUp, RightDown));
        Assert.False(monitor.FiredSignal.Wait(200));

        // The press that completes the hotkey and its release don't reach the window under the
        // cursor; the other button's release does.
        Assert.Equal(new[] { true, false, true }, monitor.Send(LeftDown, RightUp, LeftUp));
        Assert.True(monitor.FiredSignal.Wait(5000));
    }

    [Fact]
    public void FiresOnceUntilBothButtonsAreReleased()
    {
        using var monitor = new Monitor();

        monitor.Send(RightDown, LeftDown);
        Assert.True(monitor.FiredSignal.Wait(5000));

        monitor.Send(LeftUp, LeftDown, RightUp, LeftUp);
        Assert.False(monitor.FiredSignal.Wait(200));

        monitor.Send(LeftDown, RightDown);
        Assert.True(monitor.FiredSignal.Wait(5000));
    }
}
