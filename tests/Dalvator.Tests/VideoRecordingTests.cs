using System;
using System.Drawing;
using System.IO.Pipes;
using System.Text;
using System.Threading.Tasks;
using AudioDevices;
using Microsoft.Extensions.Logging.Abstractions;
using VideoModule.Commands;
using VideoModule.OutgoingMessages;
using VideoModule.OutgoingMessages.Events;
using VideoModule.OutgoingMessages.Responses;
using VideoModuleContract;
using Xunit;
using F = VideoModuleContract.VideoModuleProtocolFormatter;

namespace Dalvator.Tests;

public class VideoRecordingTests
{
    /// <summary>
    /// The app's commands go through its VideoModuleConnection over a byte-mode pipe (message mode
    /// needs Windows) and are read by the module's CommandFactory; the module's answers, as it
    /// writes them, are split as VideoModuleConnection splits them and read by the app's parsers.
    /// </summary>
    [Fact]
    public async Task RecordingCommandsAndAnswersKeepTheirValuesAcrossBothSides()
    {
        string pipeName = "j10test" + Guid.NewGuid().ToString("N")[..8];
        using var server = new NamedPipeServerStream(pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
        using var client = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
        await Task.WhenAll(server.WaitForConnectionAsync(), client.ConnectAsync());
        using var connection = new VideoModuleConnection(server, (_, _) => { }, NullLogger<VideoModuleConnection>.Instance);
        var buffer = new byte[VideoModuleProtocol.MaxMessageSize];

        async Task<Command> SendAsync(VideoModuleCommand command, params string[] args)
        {
            await connection.SendCommandWithoutResponseAsync(command, args);
            string[] parts = Encoding.UTF8.GetString(buffer, 0, await client.ReadAsync(buffer)).Split('|');
            return new CommandFactory().CreateCommand(parts[0], parts[1..]);
        }

        // The values in the order VideoModule.RecordAsync formats them.
        var area = new Rectangle(10, 20, 640, 360);
        var start = Assert.IsType<StartCommand>(await SendAsync(VideoModuleCommand.start,
            F.FormatEnum(ScreenCaptureApi.DDA), @"\\.\DISPLAY2", F.FormatRectangle(area), F.FormatInt32(720), F.FormatInt32(30),
            @"C:\Videos\Video 1.mp4", "{mic}", F.FormatFlag(true), "", F.FormatFlag(false), F.FormatInt32(5),
            F.FormatFlag(true), F.FormatFlag(false), F.FormatFlag(true)));
        Assert.Equal((ScreenCaptureApi.DDA, @"\\.\DISPLAY2", area, 720, 30, @"C:\Videos\Video 1.mp4"),
            (start.ScreenCaptureApi, start.MonitorName, start.RecordingArea, start.MaxOutputVideoHeight, start.VideoFrameRate, start.OutputFile));
        Assert.Equal(("{mic}", true, (string?)null, false, TimeSpan.FromMinutes(5), true, false, true),
            (start.InputAudioDeviceId, start.IsInputAudioDeviceMuted, start.OutputAudioDeviceId, start.IsOutputAudioDeviceMuted,
             start.MaxRecordDuration, start.ShowMousePointer, start.HighlightMousePointer, start.HighlightMouseClicks));
        foreach (var kind in new[] { VideoModuleCommand.togglePause, VideoModuleCommand.stop, VideoModuleCommand.cancel })
            Assert.Equal(kind, (await SendAsync(kind)).Kind);

        Assert.Equal("ready", ReadResponse(new StartResponse(false)).Status);
        Assert.Equal("canceled", ReadResponse(new StartResponse(true)).Status);
        var failed = ReadResponse(new StartResponse(false, new AggregateException(new ErrorCodeException(ErrorCode.VideoAdapterError, new Exception("a|b")))));
        Assert.Equal((true, ErrorCode.VideoAdapterError, "a|b"), (failed.IsError, failed.ErrorCode, failed.ErrorText));
        // Read as VideoModule.TogglePauseAsync reads it.
        var pause = ReadResponse(new TogglePauseResponse(true));
        pause.EnsureStatus("ok");
        Assert.True(new VideoModuleProtocolReader(pause.Values, 1).ReadFlag("paused"));
        Assert.Equal("ok", ReadResponse(new Response(VideoModuleCommand.stop)).Status);

        var progress = new RecordingProgressEventArgs(ReadEvent(new RecordingProgressEvent(TimeSpan.FromSeconds(65.5), TimeSpan.FromMinutes(5)), VideoModuleEvent.recordingProgress));
        Assert.Equal((TimeSpan.FromSeconds(65.5), TimeSpan.FromMinutes(5)), (progress.Duration, progress.MaxDuration));
        var level = new AudioLevelEventArgs(ReadEvent(new AudioLevelEvent(AudioDataFlow.Render, 0.375f), VideoModuleEvent.audioLevel));
        Assert.Equal((AudioDataFlow.Render, 0.375f), (level.DataFlow, level.Level));
        var speech = new SpeechActivityEventArgs(ReadEvent(new SpeechActivityEvent(AudioDataFlow.Capture, true), VideoModuleEvent.speechActivity));
        Assert.Equal((AudioDataFlow.Capture, true), (speech.DataFlow, speech.IsActive));
        var deviceFailed = new AudioDeviceFailedEventArgs(ReadEvent(new AudioDeviceFailedEvent(AudioDataFlow.Capture, "{mic}",
            new ErrorCodeException(ErrorCode.MicrophoneAccessDenied, new UnauthorizedAccessException("denied | by policy"))), VideoModuleEvent.audioDeviceFailed));
        Assert.Equal((AudioDataFlow.Capture, "{mic}", ErrorCode.MicrophoneAccessDenied), (deviceFailed.DataFlow, deviceFailed.DeviceId, deviceFailed.ErrorCode));
    }

    private static VideoModuleResponse ReadResponse(OutgoingMessage message)
    {
        string[] fields = message.ToString().Split('|');
        Assert.Equal("response", fields[0]);
        return new VideoModuleResponse(Enum.Parse<VideoModuleCommand>(fields[1]), fields[2..]);
    }

    private static string[] ReadEvent(OutgoingMessage message, VideoModuleEvent kind)
    {
        string[] fields = message.ToString().Split('|');
        Assert.Equal(("event", kind), (fields[0], Enum.Parse<VideoModuleEvent>(fields[1])));
        return fields[2..];
    }
}
