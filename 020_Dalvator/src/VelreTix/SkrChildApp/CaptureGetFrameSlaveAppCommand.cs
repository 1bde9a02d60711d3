/*
 * Asks the video module over IPC to deliver a frame through the named shared memory, sending the
 * timeout in milliseconds as text, and then waits up to five seconds for the reply. Execute
 * returns true only when the first reply field equals "ready", ignoring case. It throws when the
 * reply is null or empty, or when the status is "error", and returns false for any other status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreTix.SkrSlaveApp;

namespace VelreTix.SkrChildApp;

public class CaptureGetFrameSlaveAppCommand : IIPCCommand
{
	public const string CommandName = "captureGetFrame";

	private readonly IIPCProxy videoModule;
	private readonly string sharedMemoryName;
	private readonly TimeSpan timeout;

	public TimeSpan MaxExecutionTime => TimeSpan.FromSeconds(5);

	public CaptureGetFrameSlaveAppCommand(IIPCProxy videoModule, string sharedMemoryName, TimeSpan timeout)
	{
		this.videoModule = videoModule;
		this.sharedMemoryName = sharedMemoryName;
		this.timeout = timeout;
	}

	/// <summary>
	/// The interface form awaits the same call and discards the bool result.
	/// </summary>
	async Task IIPCCommand.Execute() => await Execute();

	public async Task<bool> Execute()
	{
		await videoModule.SendCommand(CommandName, new List<string> { sharedMemoryName, timeout.TotalMilliseconds.ToString() });

		string[] response = await videoModule.ReceiveCommandResult(CommandName, MaxExecutionTime);
		if (response is null || response.Count() < 1)
			throw new Exception($"Invalid response from video module for command '{CommandName}'.");

		string status = response[0].ToLower();
		if (status == "error")
			throw new Exception($"'{CommandName}' command failed with code {response[1]}: {response[2]}.");

		return status == "ready";
	}
}
