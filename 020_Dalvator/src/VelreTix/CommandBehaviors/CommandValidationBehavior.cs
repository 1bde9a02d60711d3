/*
 * Acts as a MediatR pipeline step that drops screenshot and video recording commands while another
 * operation is in progress. Every other request type passes straight through to next.
 */
using System.Threading;
using System.Threading.Tasks;
using Common;
using MediatR;
using VelreTix.Commands;

namespace VelreTix.CommandBehaviors;

public class CommandValidationBehavior<TRequest, TResponse> : IPipelineBehavior<TRequest, TResponse> where TRequest : notnull
{
    private readonly IOperationStateProvider operationStateProvider;

    public CommandValidationBehavior(IOperationStateProvider operationStateProvider)
    {
        this.operationStateProvider = operationStateProvider;
    }

    public async Task<TResponse> Handle(TRequest request, RequestHandlerDelegate<TResponse> next, CancellationToken cancellationToken)
    {
        // The match is exact on TRequest, so only these four command types are gated.
        if (typeof(TRequest).In(
            typeof(MakeActiveMonitorScreenshotCommand),
            typeof(MakeActiveWindowScreenshotCommand),
            typeof(MakeRegionScreenshotCommand),
            typeof(RecordVideoCommand)))
        {
            if (operationStateProvider.CurrentOperation != CurrentOperation.None)
            {
                // The handler never runs, and the caller receives default(TResponse), for example
                // null for a reference type.
                return default!;
            }
        }

        return await next();
    }
}
