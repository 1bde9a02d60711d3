/*
 * A request with no data; its sender receives MediatR's Unit as the response.
 */
using Dalvator.BackgroundServices;
using Dalvator.Common;
using MediatR;
using Microsoft.Extensions.Logging;

namespace Dalvator.Commands;

public class RecordVideoCommand : IRequest<Unit>
{
}
