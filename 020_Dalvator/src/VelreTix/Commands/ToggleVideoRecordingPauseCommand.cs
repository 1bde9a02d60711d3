using MediatR;

namespace VelreTix.Commands;

/// <summary>
/// Request without a handler in these files.
/// </summary>
public class ToggleVideoRecordingPauseCommand : IRequest;
