/*
 * Wraps each MediatR request passing through the pipeline in two information log entries, one
 * before the next step runs and one after it ends, both tagged with the request type's short name.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Microsoft.Extensions.Logging;

namespace Dalvator.CommandBehaviors;

public class CommandLoggingBehavior<TRequest, TResponse> : IPipelineBehavior<TRequest, TResponse>
{
    private readonly ILogger<CommandLoggingBehavior<TRequest, TResponse>> logger;

    public CommandLoggingBehavior( ILogger<CommandLoggingBehavior<TRequest, TResponse>> logger)
    {
        this.logger = logger;
    }

    public async Task<TResponse> Handle(TRequest request, RequestHandlerDelegate<TResponse> next, CancellationToken cancellationToken)
    {
        logger.LogInformation("{requestName}: Start", typeof(TRequest).Name);
        // The End entry sits in finally, so it is written even when the handler throws or is
        // canceled, and the exception still propagates.
        try
        {
            return await next();
        }
        finally
        {
            logger.LogInformation("{requestName}: End", typeof(TRequest).Name);
        }
    }
}
