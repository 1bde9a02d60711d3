/*
 * Acts as a MediatR pipeline step that logs the request type's name before and after the rest of
 * the pipeline runs.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Microsoft.Extensions.Logging;

namespace VelreTix.CommandBehaviors;

public class CommandLoggingBehavior<TRequest, TResponse> : IPipelineBehavior<TRequest, TResponse> where TRequest : notnull
{
    private readonly ILogger<CommandLoggingBehavior<TRequest, TResponse>> logger;

    public CommandLoggingBehavior(ILogger<CommandLoggingBehavior<TRequest, TResponse>> logger)
    {
        this.logger = logger;
    }

    public async Task<TResponse> Handle(TRequest request, RequestHandlerDelegate<TResponse> next, CancellationToken cancellationToken)
    {
        logger.LogInformation("{requestName}: Start", typeof(TRequest).Name);
        try
        {
            return await next();
        }
        finally
        {
            // The finally block logs End even when a later step throws, so every Start gets a
            // matching End.
            logger.LogInformation("{requestName}: End", typeof(TRequest).Name);
        }
    }
}
