/*
 * A MediatR pipeline step that drops screenshot, scrolling-capture and video-recording commands
 * while another operation is in progress. Such a command gets the default response and its handler
 * never runs. Every other request goes straight on to the next step.
 */
using MediatR;

using Dalvator.Commands;

using Common;

namespace Dalvator.CommandBehaviors;

public class CommandValidationBehavior<TRequest, TResponse> : IPipelineBehavior<TRequest, TResponse>
{
    private readonly IOperationStateProvider operationStateProvider;
    
    public CommandValidationBehavior(IOperationStateProvider operationStateProvider)
    {
        this.operationStateProvider = operationStateProvider;
    }
    
    public async Task<TResponse> Handle(TRequest request, RequestHandlerDelegate<TResponse> next, CancellationToken cancellationToken)
    {
        // Blocks only when the request type is one of these six and CurrentOperation is anything
        // other than None.
        if (typeof(TRequest).In(typeof(MakeRegionScreenshotCommand), typeof(MakeActiveMonitorScreenshotCommand), typeof(MakeActiveWindowScreenshotCommand), typeof(MakeDesktopScreenshotCommand), typeof(MakeScrollingCaptureCommand), typeof(RecordVideoCommand)) && operationStateProvider.CurrentOperation != OperationType.None)
            return default;

        var response = await next();
        
        return response;
    }
}
