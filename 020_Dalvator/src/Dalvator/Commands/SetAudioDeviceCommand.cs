/*
 * Carries an audio device choice, meaning the data flow direction, device id and mute flag, as a
 * MediatR request and forwards it to the video module.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using AudioDevices;
using MediatR;
using Microsoft.Extensions.Logging;
using VideoModuleContract;

namespace Dalvator.Commands;

public class SetAudioDeviceCommand : IRequest<Unit>
{
    public AudioDataFlow DataFlow { get; }
    public string DeviceId { get; }
    public bool IsMuted { get; }

    public SetAudioDeviceCommand(AudioDataFlow dataFlow, string deviceId, bool isMuted)
    {
        DataFlow = dataFlow;
        DeviceId = deviceId;
        IsMuted = isMuted;
    }
}

public class SetAudioDeviceCommandHandler : IRequestHandler<SetAudioDeviceCommand, Unit>
{
    private readonly VideoModule videoModule;
    private readonly ILogger logger;

    public SetAudioDeviceCommandHandler(VideoModule videoModule, ILogger<SetAudioDeviceCommandHandler> logger)
    {
        this.videoModule = videoModule;
        this.logger = logger;
    }

    public async Task<Unit> Handle(SetAudioDeviceCommand request, CancellationToken cancellationToken)
    {
        // Every failure is logged and swallowed, so senders always get Unit back and never see the
        // exception or any notification.
        try
        {
            await videoModule.SetAudioDeviceAsync(request.DataFlow, request.DeviceId, request.IsMuted);
        }
        catch (Exception e)
        {
            logger.LogError(e, "Failed to set audio device");
        }

        return Unit.Value;
    }
}
