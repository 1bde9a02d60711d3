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

        public void Send(params uint[] messages)
        {
            foreach (var message in messages)
            {
                var data = default(MSLLHOOKSTRUCT);
                Assert.False(OnMouseMessage(message, ref data));
            }
        }
    }

    [Fact]
    public void FiresWhenLeftAndRightArePressedTogether()
    {
        using var monitor = new Monitor();

        monitor.Send(LeftDown, LeftUp, RightDown);
        Assert.False(monitor.FiredSignal.Wait(200));

        monitor.Send(LeftDown);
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
