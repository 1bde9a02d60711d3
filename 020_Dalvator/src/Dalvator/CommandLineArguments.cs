/*
 * Holds one action and an optional argument, built either from the process command line or from a
 * message of the form "Action" or "Action|Argument". Serialize and Deserialize produce and read
 * that message form, so arguments can be passed on as a string.
 */
namespace Dalvator;

public sealed class CommandLineArguments {
	public CommandLineAction Action { get; }
	public string            Argument { get; }

	public CommandLineArguments() {
		var args = Environment.GetCommandLineArgs();
		// The first element is the program itself, so with no flag the action stays at the enum's
		// default.
		if(args.Length < 2) return;

		var argument = args[1];
		// Only the first flag decides the action; an unknown flag leaves the default.
		switch(argument) {
			case "-s":
				Action = CommandLineAction.SilentRun;
				break;
			case "-r":
				Action = CommandLineAction.MakeScreenshot;
				break;
			case "-v":
				Action = CommandLineAction.RecordVideo;
				break;
			case "-f":
				if (args.Length > 2) {
					try {
						// GetFullPath can throw on a bad path. Argument is set before Action, so
						// on failure the action is not UploadFile.
						Argument = Path.GetFullPath(args[2]);
						Action = CommandLineAction.UploadFile;
					}
					catch (Exception) { }
				}

				break;
			case "-u":
				Action = CommandLineAction.Shutdown;
				break;
		}
	}

	public CommandLineArguments(CommandLineAction action, string? argument = null) {
		if (action == CommandLineAction.UploadFile && string.IsNullOrEmpty(argument)) {
			action = CommandLineAction.None;
		}

		Action = action;
		// Only UploadFile keeps an argument, so Serialize writes just the action name for every
		// other action.
		Argument = action == CommandLineAction.UploadFile ? argument! : null!;
	}

	public string Serialize() {
		return Argument == null ? Action.ToString() : $"{Action}|{Argument}";
	}

	public static CommandLineArguments Deserialize(string message) {
		if (message == null) throw new ArgumentNullException(nameof(message));
		// The limit of two keeps any later '|' inside the argument: "UploadFile|a|b" gives
		// "UploadFile" and "a|b".
		var parts = message.Split(new[] { '|' }, 2);
		if (!Enum.TryParse<CommandLineAction> (parts[0], out var action)) {
			action = CommandLineAction.None;
		}

		return new CommandLineArguments(action, parts.Length > 1 ? parts[1] : null);
	}
}
