/*
 * Carries out a parsed command-line action by sending the matching mediator command or by calling
 * the shutdown service, and it awaits the result. None and SilentRun return before anything is
 * logged. Any exception thrown by the awaited work is logged and not rethrown, so the returned
 * task completes normally.
 */
namespace Dalvator;

using Commands;

using MediatR;

using Microsoft.Extensions.Logging;

public sealed class CommandLineActionExecutor(
		IMediator                             mediator,
		AppShutdownService                    appShutdownService,
		ILogger<CommandLineActionExecutor>    logger
) {
	/// <summary>
	/// A missing dependency fails at construction rather than at the first action.
	/// </summary>
	private readonly IMediator                          mediator            = mediator            ?? throw new ArgumentNullException(nameof(mediator));
	private readonly AppShutdownService                 appShutdownService  = appShutdownService  ?? throw new ArgumentNullException(nameof(appShutdownService));
	private readonly ILogger                            logger              = logger              ?? throw new ArgumentNullException(nameof(logger));

	[UIThread]
	public async Task ExecuteAsync(CommandLineArguments arguments) {
		if (arguments == null) throw new ArgumentNullException(nameof(arguments));

		var action = arguments.Action;
		// These actions need no work at startup, so they skip the log entry too.
		if (action is CommandLineAction.None or CommandLineAction.SilentRun) return;

		logger.LogInformation("Executing command line action: {action}", arguments.Action);

		// Exceptions are caught here so that a failed action does not fault the caller's task.
		try {
			switch (action) {
				case CommandLineAction.MakeScreenshot:
					await mediator.Send(new MakeRegionScreenshotCommand(CommandInvokeType.Other));
					break;
				case CommandLineAction.RecordVideo:
					await mediator.Send(new RecordVideoCommand());
					break;
				case CommandLineAction.UploadFile:
					// Argument holds the full file path taken from the command line or from a
					// deserialized message.
					await mediator.Send(new UploadFileToCloudCommand(arguments.Argument));
					break;
				case CommandLineAction.Shutdown:
					await appShutdownService.ShutdownAsync();
					break;
				case CommandLineAction.ShowSettingsWindow:
					await mediator.Send(new ShowSettingsWindowCommand());
					break;
				// Reached by any enum value without a case; the warning is the only effect.
				default:
					logger.LogWarning("Unknown command line action: {action}", arguments.Action);
					break;
			}
		}
		catch (Exception ex) {
			logger.LogError(ex, "Failed to execute command line action: {action}", arguments.Action);
		}
	}
}
