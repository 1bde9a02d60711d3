/*
 * Toggles drawing mode on the recording window through its manager, synchronously, returning an
 * already completed Unit task.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;

namespace Dalvator.Commands;

public class ToggleVideoRecordingDrawingCommand : IRequest<Unit>
{

}

public class ToggleVideoRecordingDrawingCommandHandler : IRequestHandler<ToggleVideoRecordingDrawingCommand, Unit>
{
    private readonly VideoRecordingWindowManager videoRecordingWindowManager;

    public ToggleVideoRecordingDrawingCommandHandler(VideoRecordingWindowManager videoRecordingWindowManager)
    {
        this.videoRecordingWindowManager = videoRecordingWindowManager;
    }

    public Task<Unit> Handle(ToggleVideoRecordingDrawingCommand request, CancellationToken cancellationToken)
    {
        videoRecordingWindowManager.ToggleDrawingMode();
        return Unit.Task;
    }
}
