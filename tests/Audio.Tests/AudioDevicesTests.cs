using System.Threading;
using AudioDevices;
using Microsoft.Extensions.Logging.Abstractions;
using Windows.Win32.Media.Audio;
using Xunit;

namespace Audio.Tests;

public class AudioDevicesTests
{
    [Fact]
    public void BurstOfNotificationsRaisesOneDevicesChanged()
    {
        using var client = new NotificationClient(NullLogger<NotificationClient>.Instance);
        var count = 0;
        client.DevicesChanged += (s, e) => Interlocked.Increment(ref count);

        client.OnDeviceAdded("a");
        client.OnDeviceStateChanged("a", AudioDeviceState.Active);
        client.OnDefaultDeviceChanged(AudioDataFlow.Capture, AudioDeviceRole.Console, "a");
        client.OnDeviceRemoved("b");
        Thread.Sleep(1000);

        Assert.Equal(1, Volatile.Read(ref count));
    }

    [Fact]
    public void EnumValuesEqualTheNativeValuesTheyAreCastTo()
    {
        Assert.Equal(EDataFlow.eRender, (EDataFlow)AudioDataFlow.Render);
        Assert.Equal(EDataFlow.eCapture, (EDataFlow)AudioDataFlow.Capture);
        Assert.Equal(EDataFlow.eAll, (EDataFlow)AudioDataFlow.All);
        Assert.Equal(ERole.eConsole, (ERole)AudioDeviceRole.Console);
        Assert.Equal(ERole.eMultimedia, (ERole)AudioDeviceRole.Multimedia);
        Assert.Equal(ERole.eCommunications, (ERole)AudioDeviceRole.Communications);
        Assert.Equal(DEVICE_STATE.DEVICE_STATE_ACTIVE, (DEVICE_STATE)AudioDeviceState.Active);
        Assert.Equal(DEVICE_STATE.DEVICE_STATE_DISABLED, (DEVICE_STATE)AudioDeviceState.Disabled);
        Assert.Equal(DEVICE_STATE.DEVICE_STATE_NOTPRESENT, (DEVICE_STATE)AudioDeviceState.NotPresent);
        Assert.Equal(DEVICE_STATE.DEVICE_STATE_UNPLUGGED, (DEVICE_STATE)AudioDeviceState.Unplugged);
        Assert.Equal(DEVICE_STATE.DEVICE_STATE_ACTIVE | DEVICE_STATE.DEVICE_STATE_DISABLED | DEVICE_STATE.DEVICE_STATE_NOTPRESENT | DEVICE_STATE.DEVICE_STATE_UNPLUGGED, (DEVICE_STATE)AudioDeviceState.All);
    }
}
