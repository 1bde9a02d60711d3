/*
 * Carries no data; the request type alone selects its handler.
 */
using MediatR;

namespace VelreTix.Commands;

public class ToggleVideoRecordingPauseCommand : IRequest<Unit>;
