using System;
using System.Drawing;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using AudioDevices;
using Microsoft.Extensions.Logging.Abstractions;
using VideoModule;
using VideoModule.Commands;
using VideoModule.OutgoingMessages;
using VideoModule.OutgoingMessages.Events;
using VideoModule.OutgoingMessages.Responses;
using VideoModuleContract;
using Xunit;
using F = VideoModuleContract.VideoModuleProtocolFormatter;

namespace VideoModule.Tests;

public class CommandTests
{
    private readonly CommandFactory factory = new();

    [Fact]
    public void EveryCommandAsTheMainProgramWritesItIsParsed()
    {
        var start = Assert.IsType<StartCommand>(Create("start", F.FormatEnum(ScreenCaptureApi.WGC), @"\\.\DISPLAY1",
            F.FormatRectangle(new Rectangle(0, 0, 1920, 1080)), F.FormatInt32(1080), F.FormatInt32(30), @"C:\v.mp4",
            "{mic}", F.FormatFlag(false), "", F.FormatFlag(true), F.FormatInt32(60), F.FormatFlag(true), F.FormatFlag(false), F.FormatFlag(true)));
        Assert.Equal((ScreenCaptureApi.WGC, "{mic}", (string?)null, TimeSpan.FromHours(1), true), (start.ScreenCaptureApi, start.InputAudioDeviceId, start.OutputAudioDeviceId, start.MaxRecordDuration, start.HighlightMouseClicks));

        var device = Assert.IsType<SetAudioDeviceCommand>(Create("setAudioDevice", F.FormatEnum(AudioDataFlow.Render), "{spk}", F.FormatFlag(true)));
        Assert.Equal((AudioDataFlow.Render, "{spk}", true), (device.DataFlow, device.DeviceId, device.IsMuted));

        var level = Assert.IsType<AudioLevelStartCommand>(Create("audioLevelStart", "", F.FormatFlag(false), "{spk}", F.FormatFlag(false)));
        Assert.Equal(((string?)null, "{spk}"), (level.InputDeviceId, level.OutputDeviceId));

        var screenshot = Assert.IsType<ScreenshotCommand>(Create("screenshot", F.FormatEnum(ScreenCaptureApi.GDI), "", F.FormatRectangle(new Rectangle(-100, 0, 10, 10)), "mem", F.FormatFlag(true)));
        Assert.Equal(new Rectangle(-100, 0, 10, 10), screenshot.CaptureArea);

        var captureStart = Assert.IsType<CaptureStartCommand>(Create("captureStart", F.FormatEnum(ScreenCaptureApi.DDA), @"\\.\DISPLAY2", F.FormatRectangle(new Rectangle(5, 5, 100, 100))));
        Assert.Equal(ScreenCaptureApi.DDA, captureStart.ScreenCaptureApi);

        var frame = Assert.IsType<CaptureGetFrameCommand>(Create("captureGetFrame", "mem", F.FormatInt32(250)));
        Assert.Equal(TimeSpan.FromMilliseconds(250), frame.Timeout);

        foreach (var kind in new[] { VideoModuleCommand.stop, VideoModuleCommand.cancel, VideoModuleCommand.togglePause, VideoModuleCommand.audioLevelStop, VideoModuleCommand.captureStop, VideoModuleCommand.terminate })
            Assert.Equal(kind, Create(kind.ToString()).Kind);
    }

    [Fact]
    public void WrongCountsRangesAndNamesAreRefusedWithAnErrorResponse()
    {
        Assert.Throws<FormatException>(() => Create("stop", "1"));
        Assert.Throws<FormatException>(() => Create("captureGetFrame", "mem"));
        Assert.Throws<FormatException>(() => Create("captureGetFrame", "mem", "-1"));
        Assert.Throws<FormatException>(() => Create("setAudioDevice", F.FormatEnum(AudioDataFlow.All), "", "0"));
        Assert.Throws<FormatException>(() => Create("captureStart", "WGC", "d", "-1,0,10,10"));
        var unknown = Assert.Throws<FormatException>(() => Create("Record"));

        Assert.Equal("response|Record|error|General|Unknown command.", new ErrorResponse("Record", unknown).ToString());
    }

    [Fact]
    public void ResponsesAndEventsHaveTheContractForm()
    {
        var denied = new ErrorCodeException(ErrorCode.MicrophoneAccessDenied, new UnauthorizedAccessException("denied"));

        Assert.Equal("response|stop|ok", new Response(VideoModuleCommand.stop).ToString());
        Assert.Equal("response|start|error|MicrophoneAccessDenied|denied", new Response(VideoModuleCommand.start, new AggregateException(denied)).ToString());
        Assert.Equal("event|recordingProgress|00:00:01.5000000|01:00:00", new RecordingProgressEvent(TimeSpan.FromSeconds(1.5), TimeSpan.FromHours(1)).ToString());
    }

    [Fact]
    public async Task ExecutorAnswersCommandsByItsState()
    {
        var channel = new MessageChannel();
        using var cts = new CancellationTokenSource();
        var run = new CommandExecutor(channel, NullLoggerFactory.Instance).RunAsync(cts.Token);
        var commands = ((ICommandProducer)channel).Commands;
        var outgoing = ((ICommandProducer)channel).OutgoingMessages.Reader;

        async Task<string> Send(string name)
        {
            await commands.WriteAsync(Create(name));
            return (await outgoing.ReadAsync().AsTask().WaitAsync(TimeSpan.FromSeconds(10))).ToString()!;
        }

        Assert.Equal("response|stop|error|General|Invalid state: Stopped.", await Send("stop"));
        Assert.Equal("response|togglePause|error|General|Invalid state: Stopped.", await Send("togglePause"));
        Assert.Equal("response|audioLevelStop|ok", await Send("audioLevelStop"));
        Assert.Equal("response|captureStop|error|General|Screen capture not started", await Send("captureStop"));
        Assert.Equal("response|terminate|ok", await Send("terminate"));

        cts.Cancel();
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => run);
    }

    [Fact]
    public void AudioLevelReporterSendsTheLevelItComputed()
    {
        var producer = new EventProducer();
        var reporter = new AudioLevelReporter(AudioDataFlow.Capture, producer);

        reporter.OnFrameCaptured(System.Runtime.InteropServices.MemoryMarshal.AsBytes<float>(new[] { 0.5f, -0.5f }), new AudioVideoCore.AudioFormat(48000, 1, AudioVideoCore.SampleFormat.Float));

        Assert.True(producer.Channel.Reader.TryRead(out var message));
        Assert.Equal("event|audioLevel|Capture|0.5", message.ToString());
    }

    private Command Create(string name, params string[] args) => factory.CreateCommand(name, args);

    private sealed class EventProducer : IEventProducer
    {
        public Channel<OutgoingMessage> Channel { get; } = System.Threading.Channels.Channel.CreateUnbounded<OutgoingMessage>();

        public ChannelWriter<OutgoingMessage> Events => Channel.Writer;
    }
}
