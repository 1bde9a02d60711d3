/*
 * Binds the five capture and recording hotkeys from the settings to handlers that send MediatR
 * commands. Each hotkey is registered with the keyboard monitor at construction. When settings
 * change, each hotkey whose value differs is unregistered under its old combination and registered
 * again under the new one. Firing a hotkey runs its handler through the dispatcher, and
 * registration errors are logged rather than thrown.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using MediatR;
using Microsoft.Extensions.Logging;
using VelreTix.Commands;

namespace VelreTix
{
	public class HotkeyService
	{
		private readonly Settings settings;

		private readonly KeyboardHotkeyMonitor keyboardHotkeyMonitor;
		private readonly IOperationStateProvider operationStateProvider;
		private readonly IMediator mediator;
		private readonly Dispatcher dispatcher;
		private readonly ILogger logger;

		public HotkeyService(
			SettingsManager settingsManager,
			KeyboardHotkeyMonitor keyboardHotkeyMonitor,
			IOperationStateProvider operationStateProvider,
			IMediator mediator,
			Dispatcher dispatcher,
			ILogger<HotkeyService> logger)
		{
			// Read only by the constructor; the change handler works from the event's old and new
			// values instead.
			settings = settingsManager.Settings;
			this.keyboardHotkeyMonitor = keyboardHotkeyMonitor;
			this.operationStateProvider = operationStateProvider;
			this.mediator = mediator;
			this.dispatcher = dispatcher;
			this.logger = logger;

			RegisterHotkey(settings.AreaScreenshotHotkey, AreaScreenshotHotkeyHandler);
			RegisterHotkey(settings.ActiveWindowScreenshotHotkey, ActiveWindowScreenshotHotkeyHandler);
			RegisterHotkey(settings.FullScreenshotHotkey, FullScreenshotHotkeyHandler);
			RegisterHotkey(settings.RecordVideoHotkey, RecordVideoHotkeyHandler);
			RegisterHotkey(settings.PauseVideoHotkey, PauseVideoHotkeyHandler);
			settingsManager.SettingsChanged += SettingsManager_SettingsChanged;
		}

		/// <summary>
		/// Each hotkey is compared on its own, so only changed ones are re-registered. The old
		/// combination is removed before the new one is added, and a failure in either step is
		/// logged without stopping the remaining hotkeys.
		/// </summary>
		private void SettingsManager_SettingsChanged(object sender, SettingsChangedEventArgs e)
		{
			if (e.Old.AreaScreenshotHotkey != e.New.AreaScreenshotHotkey)
			{
				UnregisterHotkey(e.Old.AreaScreenshotHotkey);
				RegisterHotkey(e.New.AreaScreenshotHotkey, AreaScreenshotHotkeyHandler);
			}
			if (e.Old.ActiveWindowScreenshotHotkey != e.New.ActiveWindowScreenshotHotkey)
			{
				UnregisterHotkey(e.Old.ActiveWindowScreenshotHotkey);
				RegisterHotkey(e.New.ActiveWindowScreenshotHotkey, ActiveWindowScreenshotHotkeyHandler);
			}
			if (e.Old.FullScreenshotHotkey != e.New.FullScreenshotHotkey)
			{
				UnregisterHotkey(e.Old.FullScreenshotHotkey);
				RegisterHotkey(e.New.FullScreenshotHotkey, FullScreenshotHotkeyHandler);
			}
			if (e.Old.RecordVideoHotkey != e.New.RecordVideoHotkey)
			{
				UnregisterHotkey(e.Old.RecordVideoHotkey);
				RegisterHotkey(e.New.RecordVideoHotkey, RecordVideoHotkeyHandler);
			}
			if (e.Old.PauseVideoHotkey != e.New.PauseVideoHotkey)
			{
				UnregisterHotkey(e.Old.PauseVideoHotkey);
				RegisterHotkey(e.New.PauseVideoHotkey, PauseVideoHotkeyHandler);
			}
		}

		private Task AreaScreenshotHotkeyHandler()
		{
			logger.LogInformation("Hotkey: On region screenshot");
			return mediator.Send(new MakeRegionScreenshotCommand(CommandInvokeType.Hotkey));
		}

		private Task ActiveWindowScreenshotHotkeyHandler()
		{
			logger.LogInformation("Hotkey: On active window screenshot");
			return mediator.Send(new MakeActiveWindowScreenshotCommand());
		}

		private Task FullScreenshotHotkeyHandler()
		{
			logger.LogInformation("Hotkey: On full screenshot");
			return mediator.Send(new MakeActiveMonitorScreenshotCommand());
		}

		private Task RecordVideoHotkeyHandler()
		{
			// Works as a toggle: an idle state starts a recording, and a running recording is
			// stopped by the branch below.
			if (operationStateProvider.CurrentOperation is OperationType.None)
			{
				logger.LogInformation("Hotkey: On start record video");
				return mediator.Send(new RecordVideoCommand());
			}
			
			// Checked after the None case, so a state that is neither idle nor recording falls
			// through to the no-op.
			if (operationStateProvider.IsRecording)
			{
				logger.LogInformation("Hotkey: On stop video");
				return mediator.Send(new StopVideoRecordingCommand());
			}

			return Task.CompletedTask;
		}

		private Task PauseVideoHotkeyHandler()
		{
			// Outside a recording the key is a no-op and returns an already completed task.
			if (operationStateProvider.IsRecording)
			{
				logger.LogInformation("Hotkey: On pause video");
				return mediator.Send(new ToggleVideoRecordingPauseCommand());
			}
			
			return Task.CompletedTask;
		}

		/// <summary>
		/// An empty hotkey is skipped, so clearing a hotkey in settings just leaves it unbound. The
		/// WPF key is converted to a virtual-key code for the monitor, and the callback hands the
		/// handler to the dispatcher rather than running it on the monitor's calling thread.
		/// </summary>
		private void RegisterHotkey(Hotkey hotkey, Func<Task> handler)
		{
			try
			{
				if (!hotkey.IsEmpty)
					keyboardHotkeyMonitor.RegisterHotkey(
						KeyInterop.VirtualKeyFromKey(hotkey.Key),
						hotkey.Modifiers,
						() => dispatcher.InvokeIfRequired(handler));
			}
			catch (Exception ex)
			{
				logger.LogError(ex, "Failed to register hotkey {hotkey}", hotkey);
			}
		}

		/// <summary>
		/// Uses the same empty check and key conversion as RegisterHotkey, so a combination is
		/// removed under the exact code it was added with.
		/// </summary>
		private void UnregisterHotkey(Hotkey hotkey)
		{
			try
			{
				if (!hotkey.IsEmpty)
					keyboardHotkeyMonitor.UnregisterHotkey(KeyInterop.VirtualKeyFromKey(hotkey.Key), hotkey.Modifiers);
			}
			catch (Exception ex)
			{
				logger.LogError(ex, "Failed to unregister hotkey {hotkey}", hotkey);
			}
		}
	}
}
