/*
 * Hosted service that switches the mouse hotkey monitor on or off to match the settings and, on
 * each press, sends either a video-recording or a region-screenshot command through the mediator.
 * StartAsync and StopAsync run their work on the dispatcher thread. Each subscribes or
 * unsubscribes the settings-change and hotkey-press handlers, sets isStarted, then calls
 * UpdateState. Presses may arrive on any thread and are marshalled to the dispatcher before
 * ProcessHotkey reads the settings. The monitor runs only while the service is started, at least
 * one mouse option is on and silent mode is off.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Dalvator.BackgroundServices;
using Dalvator.Commands;
using MediatR;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using MouseHook;
using Windows.Win32;
using Windows.Win32.UI.Input.KeyboardAndMouse;

namespace Dalvator.BackgroundServices;

public class MouseHotkeyService : IHostedService
{
    private readonly MouseHotkeyMonitor mouseHotkeyMonitor;
    private readonly SettingsManager settingsManager;
    /// <summary>
    /// Read once in the constructor; UpdateState and ProcessHotkey read this reference rather than
    /// fetching settingsManager.Settings again.
    /// </summary>
    private readonly Settings settings;
    private readonly Dispatcher dispatcher;
    private readonly IMediator mediator;
    private readonly ILogger logger;

    /// <summary>
    /// Set before UpdateState in both StartAsync and StopAsync, so the stop path always reaches the
    /// Stop branch.
    /// </summary>
    private bool isStarted;

    [UIThread]
    public MouseHotkeyService(
        MouseHotkeyMonitor mouseHotkeyMonitor,
        SettingsManager settingsManager,
        Dispatcher dispatcher,
        IMediator mediator,
        ILogger<MouseHotkeyService> logger)
    {
        this.mouseHotkeyMonitor = mouseHotkeyMonitor;
        this.settingsManager = settingsManager;
        settings = settingsManager.Settings;
        this.dispatcher = dispatcher;
        this.mediator = mediator;
        this.logger = logger;
    }

    [AnyThread]
    public Task StartAsync(CancellationToken cancellationToken) => dispatcher.InvokeIfRequiredAsync(() =>
    {
        settingsManager.SettingsChanged += SettingsManager_SettingsChanged;
        mouseHotkeyMonitor.HotkeyPressed += MouseHotkeyMonitor_HotkeyPressed;

        isStarted = true;

        UpdateState();

        return Task.CompletedTask;
    });

    [AnyThread]
    public Task StopAsync(CancellationToken cancellationToken) => dispatcher.InvokeIfRequiredAsync(() =>
    {
        settingsManager.SettingsChanged -= SettingsManager_SettingsChanged;
        mouseHotkeyMonitor.HotkeyPressed -= MouseHotkeyMonitor_HotkeyPressed;

        isStarted = false;

        UpdateState();

        return Task.CompletedTask;
    });

    [UIThread]
    private void SettingsManager_SettingsChanged(object sender, SettingsChangedEventArgs e)
    {
        // Only these three settings appear in UpdateState's condition, so changes to any other
        // setting skip it.
        if (e.Old.UseMouseForScreenshot != e.New.UseMouseForScreenshot
            || e.Old.UseMouseForVideo != e.New.UseMouseForVideo
            || e.Old.SilentMode != e.New.SilentMode)
        {
            UpdateState();
        }
    }

    [AnyThread]
    private void MouseHotkeyMonitor_HotkeyPressed(object sender, EventArgs e)
    {
        // The task is discarded; ProcessHotkey catches and logs its own exceptions, so none go
        // unobserved.
        _ = dispatcher.InvokeIfRequiredAsync(ProcessHotkey);
    }

    [UIThread]
    private void UpdateState()
    {
        if (isStarted && (settings.UseMouseForScreenshot || settings.UseMouseForVideo) && !settings.SilentMode)
        {
            mouseHotkeyMonitor.Start();
        }
        else
        {
            mouseHotkeyMonitor.Stop();
        }
    }

    [UIThread]
    private async Task ProcessHotkey()
    {
        try
        {
            // GetAsyncKeyState sets the high bit of its short result while a key is down, so a
            // negative value means held. Ctrl+Shift with video enabled picks video; otherwise the
            // screenshot branch runs if enabled. Example: video on, screenshot off, no modifiers
            // held sends nothing.
            if (settings.UseMouseForVideo && PInvoke.GetAsyncKeyState((int)VIRTUAL_KEY.VK_CONTROL) < 0 && PInvoke.GetAsyncKeyState((int)VIRTUAL_KEY.VK_SHIFT) < 0)
            {
                logger.LogInformation("Mouse hotkey pressed: video");

                await mediator.Send(new RecordVideoCommand());
            }
            else if (settings.UseMouseForScreenshot)
            {
                logger.LogInformation("Mouse hotkey pressed: screenshot");

                await mediator.Send(new MakeRegionScreenshotCommand(CommandInvokeType.Mouse));
            }
        }
        catch (Exception ex)
        {
            // Logged and not rethrown, because the caller discards the task.
            logger.LogError(ex, "Failed to process mouse hotkey");
        }
    }
}
