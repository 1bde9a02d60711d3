/*
 * Registers global hotkeys from the settings when the host starts and turns each press into a
 * MediatR command. StartAsync and StopAsync run on the dispatcher. They register or unregister the
 * six hotkeys that stay active the whole time, and they subscribe to or detach from settings
 * changes, operation changes and key presses. The pause and draw hotkeys are registered only while
 * the service is started and the current operation is Video, and videoOperationHotkeysRegistered
 * tracks that state. On a settings change, each changed hotkey is unregistered under its old value
 * and registered again under its new value with the same id. Registration errors are logged and
 * never thrown.
 */
using Dalvator.Commands;
using KeyboardHook;
using MediatR;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Hosting;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Dalvator.BackgroundServices
{
	public class KeyboardHotkeyService : IHostedService
	{
		/// <summary>
		/// These ids are given to the monitor at registration and come back in HotkeyPressed, where
		/// ProcessHotkey switches on them. They must stay distinct, and a new id needs a matching
		/// case there, or the default branch throws and the press is only logged as an error.
		/// </summary>
		private const int AreaScreenshotHotkeyId = 1;
		private const int ActiveWindowScreenshotHotkeyId = 2;
		private const int ActiveMonitorScreenshotHotkeyId = 3;
		private const int DesktopScreenshotHotkeyId = 4;
		private const int RecordVideoHotkeyId = 5;
		private const int PauseVideoHotkeyId = 6;
		private const int DrawOnVideoHotkeyId = 7;
		private const int ScrollingCaptureHotkeyId = 8;

		private readonly KeyboardHotkeyMonitor keyboardHotkeyMonitor;
		private readonly SettingsManager settingsManager;
		/// <summary>
		/// Read once from settingsManager.Settings in the constructor. StartAsync, StopAsync and
		/// UpdateVideoOperationHotkeys use this object, while SettingsManager_SettingsChanged uses
		/// the Old and New values carried by the event.
		/// </summary>
		private readonly Settings settings;
		private readonly IOperationStateProvider operationStateProvider;
		private readonly Dispatcher dispatcher;
		private readonly IMediator mediator;
		private readonly ILogger logger;

		/// <summary>
		/// Set to true at the end of StartAsync and to false in StopAsync. It gates settings-change
		/// handling and the video hotkey state.
		/// </summary>
		private bool isStarted;
		/// <summary>
		/// Records whether the pause and draw hotkeys are currently registered, so
		/// UpdateVideoOperationHotkeys acts only when the desired state differs from this one.
		/// </summary>
		private bool videoOperationHotkeysRegistered;

		[UIThread]
		public KeyboardHotkeyService(KeyboardHotkeyMonitor keyboardHotkeyMonitor,
			SettingsManager settingsManager,
			IOperationStateProvider operationStateProvider,
			Dispatcher dispatcher,
			IMediator mediator,
			ILogger<KeyboardHotkeyService> logger)
		{
			this.keyboardHotkeyMonitor = keyboardHotkeyMonitor;
			this.settingsManager = settingsManager;
			this.settings = settingsManager.Settings;
			this.operationStateProvider = operationStateProvider;
			this.dispatcher = dispatcher;
			this.mediator = mediator;
			this.logger = logger;
		}

		[AnyThread]
		public Task StartAsync(CancellationToken cancellationToken)
		{
			// The dispatcher runs registration and subscription, so they happen on the thread the
			// UIThread-marked handlers expect.
			return dispatcher.InvokeIfRequiredAsync(() =>
			{
				RegisterHotkey(settings.AreaScreenshotHotkey, AreaScreenshotHotkeyId);
				RegisterHotkey(settings.ActiveWindowScreenshotHotkey, ActiveWindowScreenshotHotkeyId);
				RegisterHotkey(settings.ActiveMonitorScreenshotHotkey, ActiveMonitorScreenshotHotkeyId);
				RegisterHotkey(settings.DesktopScreenshotHotkey, DesktopScreenshotHotkeyId);
				RegisterHotkey(settings.ScrollingCaptureHotkey, ScrollingCaptureHotkeyId);
				RegisterHotkey(settings.RecordVideoHotkey, RecordVideoHotkeyId);

				settingsManager.SettingsChanged += SettingsManager_SettingsChanged;
				operationStateProvider.CurrentOperationChanged += OperationStateProvider_CurrentOperationChanged;
				keyboardHotkeyMonitor.HotkeyPressed += KeyboardHotkeyMonitor_HotkeyPressed;
				// This must be set before UpdateVideoOperationHotkeys, which registers the video
				// hotkeys only when isStarted is true. If a video operation is already running at
				// start, the pause and draw hotkeys get registered here.
				isStarted = true;
				UpdateVideoOperationHotkeys();
				return Task.CompletedTask;
			});
		}

		[AnyThread]
		public Task StopAsync(CancellationToken cancellationToken)
		{
			return dispatcher.InvokeIfRequiredAsync(() =>
			{
				settingsManager.SettingsChanged -= SettingsManager_SettingsChanged;
				operationStateProvider.CurrentOperationChanged -= OperationStateProvider_CurrentOperationChanged;
				keyboardHotkeyMonitor.HotkeyPressed -= KeyboardHotkeyMonitor_HotkeyPressed;

				UnregisterHotkey(settings.AreaScreenshotHotkey);
				UnregisterHotkey(settings.ActiveWindowScreenshotHotkey);
				UnregisterHotkey(settings.ActiveMonitorScreenshotHotkey);
				UnregisterHotkey(settings.DesktopScreenshotHotkey);
				UnregisterHotkey(settings.ScrollingCaptureHotkey);
				UnregisterHotkey(settings.RecordVideoHotkey);
				// Clearing the flag first makes the desired video state false, so the update below
				// unregisters the pause and draw hotkeys if they were registered.
				isStarted = false;
				UpdateVideoOperationHotkeys();
				return Task.CompletedTask;
			});
		}

		[UIThread]
		private void OperationStateProvider_CurrentOperationChanged(object sender, System.EventArgs e)
		{
			UpdateVideoOperationHotkeys();
		}

		[UIThread]
		private void SettingsManager_SettingsChanged(object sender, SettingsChangedEventArgs e)
		{
			// Changes that arrive while the service is not started register nothing.
			if (!isStarted)
				return;

			// Only hotkeys whose value changed are touched. For example, if the area hotkey goes
			// from Ctrl+Shift+A to Ctrl+Shift+B, Ctrl+Shift+A is unregistered and Ctrl+Shift+B is
			// registered with id 1.
			if (e.Old.AreaScreenshotHotkey != e.New.AreaScreenshotHotkey)
			{
				UnregisterHotkey(e.Old.AreaScreenshotHotkey);
				RegisterHotkey(e.New.AreaScreenshotHotkey, AreaScreenshotHotkeyId);
			}

			if (e.Old.ActiveWindowScreenshotHotkey != e.New.ActiveWindowScreenshotHotkey)
			{
				UnregisterHotkey(e.Old.ActiveWindowScreenshotHotkey);
				RegisterHotkey(e.New.ActiveWindowScreenshotHotkey, ActiveWindowScreenshotHotkeyId);
			}

			if (e.Old.ActiveMonitorScreenshotHotkey != e.New.ActiveMonitorScreenshotHotkey)
			{
				UnregisterHotkey(e.Old.ActiveMonitorScreenshotHotkey);
				RegisterHotkey(e.New.ActiveMonitorScreenshotHotkey, ActiveMonitorScreenshotHotkeyId);
			}

			if (e.Old.DesktopScreenshotHotkey != e.New.DesktopScreenshotHotkey)
			{
				UnregisterHotkey(e.Old.DesktopScreenshotHotkey);
				RegisterHotkey(e.New.DesktopScreenshotHotkey, DesktopScreenshotHotkeyId);
			}

			if (e.Old.ScrollingCaptureHotkey != e.New.ScrollingCaptureHotkey)
			{
				UnregisterHotkey(e.Old.ScrollingCaptureHotkey);
				RegisterHotkey(e.New.ScrollingCaptureHotkey, ScrollingCaptureHotkeyId);
			}

			if (e.Old.RecordVideoHotkey != e.New.RecordVideoHotkey)
			{
				UnregisterHotkey(e.Old.RecordVideoHotkey);
				RegisterHotkey(e.New.RecordVideoHotkey, RecordVideoHotkeyId);
			}

			// The pause and draw hotkeys are swapped here only while they are registered.
			// Otherwise this handler registers nothing for them.
			if (videoOperationHotkeysRegistered)
			{
				if (e.Old.PauseVideoHotkey != e.New.PauseVideoHotkey)
				{
					UnregisterHotkey(e.Old.PauseVideoHotkey);
					RegisterHotkey(e.New.PauseVideoHotkey, PauseVideoHotkeyId);
				}

				if (e.Old.DrawOnVideoHotkey != e.New.DrawOnVideoHotkey)
				{
					UnregisterHotkey(e.Old.DrawOnVideoHotkey);
					RegisterHotkey(e.New.DrawOnVideoHotkey, DrawOnVideoHotkeyId);
				}
			}
		}

		[AnyThread]
		private void KeyboardHotkeyMonitor_HotkeyPressed(object sender, KeyboardHotkeyPressedEventArgs e)
		{
			// A press may arrive on any thread, so handling is queued to the dispatcher. The
			// returned task is not awaited, which is why ProcessHotkey catches its own errors.
			dispatcher.InvokeIfRequiredAsync(() => ProcessHotkey(e.HotkeyId));
		}

		[UIThread]
		private async Task ProcessHotkey(int hotkeyId)
		{
			// An exception from a handler, or from an unknown id, is logged together with the id
			// and not rethrown.
			try
			{
				switch (hotkeyId)
				{
					case AreaScreenshotHotkeyId:
						await AreaScreenshotHotkeyHandler();
						break;
					case ActiveWindowScreenshotHotkeyId:
						await ActiveWindowScreenshotHotkeyHandler();
						break;
					case ActiveMonitorScreenshotHotkeyId:
						await ActiveMonitorScreenshotHotkeyHandler();
						break;
					case DesktopScreenshotHotkeyId:
						await DesktopScreenshotHotkeyHandler();
						break;
					case ScrollingCaptureHotkeyId:
						await ScrollingCaptureHotkeyHandler();
						break;
					case RecordVideoHotkeyId:
						await RecordVideoHotkeyHandler();
						break;
					case PauseVideoHotkeyId:
						await PauseVideoHotkeyHandler();
						break;
					case DrawOnVideoHotkeyId:
						await DrawOnVideoHotkeyHandler();
						break;
					default:
						throw new System.InvalidOperationException($"Unknown hotkey id: {hotkeyId}");
				}
			}
			catch (System.Exception ex)
			{
				logger.LogError(ex, "Failed to process hotkey id: {hotkeyId}", hotkeyId);
			}
		}

		/// <summary>
		/// Each handler logs the press and returns the MediatR send task, which ProcessHotkey
		/// awaits.
		/// </summary>
		private Task AreaScreenshotHotkeyHandler()
		{
			logger.LogInformation("Hotkey: On region screenshot");
			// The region command is the only one here that is told it came from a hotkey.
			return mediator.Send(new MakeRegionScreenshotCommand(CommandInvokeType.Hotkey));
		}

		private Task ActiveWindowScreenshotHotkeyHandler()
		{
			logger.LogInformation("Hotkey: On active window screenshot");
			return mediator.Send(new MakeActiveWindowScreenshotCommand());
		}

		private Task ActiveMonitorScreenshotHotkeyHandler()
		{
			logger.LogInformation("Hotkey: On active monitor screenshot");
			return mediator.Send(new MakeActiveMonitorScreenshotCommand());
		}

		private Task DesktopScreenshotHotkeyHandler()
		{
			logger.LogInformation("Hotkey: On desktop screenshot");
			return mediator.Send(new MakeDesktopScreenshotCommand());
		}

		private Task ScrollingCaptureHotkeyHandler()
		{
			logger.LogInformation("Hotkey: On scrolling capture");
			return mediator.Send(new MakeScrollingCaptureCommand());
		}

		/// <summary>
		/// One hotkey both starts and stops recording. With no current operation it starts
		/// recording, while recording it stops, and in any other state the press is ignored.
		/// </summary>
		private Task RecordVideoHotkeyHandler()
		{
			if (operationStateProvider.CurrentOperation == OperationType.None)
			{
				logger.LogInformation("Hotkey: On start record video");
				return mediator.Send(new RecordVideoCommand());
			}

			if (operationStateProvider.IsRecording)
			{
				logger.LogInformation("Hotkey: On stop video");
				return mediator.Send(new StopVideoRecordingCommand());
			}

			return Task.CompletedTask;
		}

		private Task PauseVideoHotkeyHandler()
		{
			// Pause toggles only while IsRecording is true. Otherwise the press completes without
			// doing anything.
			if (operationStateProvider.IsRecording)
			{
				logger.LogInformation("Hotkey: On pause video");
				return mediator.Send(new ToggleVideoRecordingPauseCommand());
			}

			return Task.CompletedTask;
		}

		private Task DrawOnVideoHotkeyHandler()
		{
			// Drawing toggles whenever the current operation is Video, without checking
			// IsRecording.
			if (operationStateProvider.CurrentOperation == OperationType.Video)
			{
				logger.LogInformation("Hotkey: On toggle drawing");
				return mediator.Send(new ToggleVideoRecordingDrawingCommand());
			}

			return Task.CompletedTask;
		}

		[UIThread]
		private void UpdateVideoOperationHotkeys()
		{
			// The desired state is true only while the service is started and the current
			// operation is Video. For example, at start with no operation, false equals false and
			// the method returns. When the operation becomes Video, pause and draw are registered
			// and the flag becomes true. When the operation changes again, they are unregistered.
			var isVideoOperationSet = isStarted && operationStateProvider.CurrentOperation == OperationType.Video;
			if (isVideoOperationSet == videoOperationHotkeysRegistered)
				return;

			if (isVideoOperationSet)
			{
				RegisterHotkey(settings.PauseVideoHotkey, PauseVideoHotkeyId);
				RegisterHotkey(settings.DrawOnVideoHotkey, DrawOnVideoHotkeyId);
			}
			else
			{
				UnregisterHotkey(settings.PauseVideoHotkey);
				UnregisterHotkey(settings.DrawOnVideoHotkey);
			}

			videoOperationHotkeysRegistered = isVideoOperationSet;
		}

		/// <summary>
		/// An empty hotkey is treated as unassigned and skipped. Otherwise the WPF Key is converted
		/// to a Win32 virtual key, and errors are logged so that later registrations still run.
		/// </summary>
		private void RegisterHotkey(Hotkey hotkey, int hotkeyId)
		{
			try
			{
				if (!hotkey.IsEmpty)
				{
					keyboardHotkeyMonitor.RegisterHotkey(
						KeyInterop.VirtualKeyFromKey(hotkey.Key),
						ConvertModifiers(hotkey.Modifiers), hotkeyId);
				}
			}
			catch (System.Exception e)
			{
				logger.LogError(e, "Failed to register hotkey {hotkey}", hotkey);
			}
		}

		/// <summary>
		/// Unregistration goes by key and modifiers, not by id, so the caller must pass the same
		/// Hotkey value that was registered.
		/// </summary>
		private void UnregisterHotkey(Hotkey hotkey)
		{
			try
			{
				if (!hotkey.IsEmpty)
				{
					keyboardHotkeyMonitor.UnregisterHotkey(
						KeyInterop.VirtualKeyFromKey(hotkey.Key),
						ConvertModifiers(hotkey.Modifiers));
				}
			}
			catch (System.Exception e)
			{
				logger.LogError(e, "Failed to unregister hotkey {hotkey}", hotkey);
			}
		}

		/// <summary>
		/// Maps each of the four WPF modifier flags onto KeyModifiers and drops any other flag. For
		/// example, Control|Shift becomes KeyModifiers.Control|KeyModifiers.Shift, and no modifiers
		/// gives the default value.
		/// </summary>
		private static KeyModifiers ConvertModifiers(ModifierKeys modifiers)
		{
			var modifiersValue = default(KeyModifiers);

			if (modifiers.HasFlag(ModifierKeys.Alt))
			{
				modifiersValue |= KeyModifiers.Alt;
			}

			if (modifiers.HasFlag(ModifierKeys.Control))
			{
				modifiersValue |= KeyModifiers.Control;
			}

			if (modifiers.HasFlag(ModifierKeys.Shift))
			{
				modifiersValue |= KeyModifiers.Shift;
			}

			if (modifiers.HasFlag(ModifierKeys.Windows))
			{
				modifiersValue |= KeyModifiers.Windows;
			}

			return modifiersValue;
		}
	}
}
