/*
 * View model behind the tray icon, its context menu and its popup. Each [RelayCommand] method
 * becomes a generated command property named after the method plus Command. Most of these methods
 * log the action and send a MediatR request, so this class only routes clicks. Hotkey texts and
 * tooltips are computed from the settings on every read, which is why the menu-loaded and
 * popup-opened commands raise change notifications rather than storing values.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Dalvator.Commands;
using Dalvator.Properties;
using MediatR;
using Microsoft.Extensions.Logging;

namespace Dalvator
{
    public partial class NotifyIconVM : LocalizableObservableObject
    {
        /// <summary>
        /// The same settings instance is read on every property access, so changes to it show up
        /// after the next refresh.
        /// </summary>
        private readonly Settings settings;
        private readonly IMediator mediator;
        private readonly IOperationStateProvider operationStateProvider;
        private readonly ILicenseStatusProvider licenseStatusProvider;
        private readonly AppShutdownService appShutdownService;
        private readonly ILogger logger;

        /// <summary>
        /// Hotkeys are shown through their ToString here, while the tooltips below use
        /// ToDisplaySuffix instead.
        /// </summary>
        public string MakeScreenshotHotkey => this.settings.AreaScreenshotHotkey.ToString();

        public string RecordVideoHotkey => this.settings.RecordVideoHotkey.ToString();

        public string MakeScrollingCaptureHotkey => this.settings.ScrollingCaptureHotkey.ToString();

        public string IconToolTip => ProductResources.AppName;

        public string MakeScreenshotToolTip =>
            Resources.Tray_Popup_MakeScreenshotToolTip + this.settings.AreaScreenshotHotkey.ToDisplaySuffix();

        public string RecordVideoToolTip =>
            Resources.Tray_Popup_RecordVideoToolTip + this.settings.RecordVideoHotkey.ToDisplaySuffix();

        public string MakeScrollingCaptureToolTip =>
            Resources.Tray_Popup_MakeScrollingCaptureToolTip + this.settings.ScrollingCaptureHotkey.ToDisplaySuffix();

        public Settings Settings => this.settings;

        public NotifyIconVM(
            Settings settings,
            IMediator mediator,
            IOperationStateProvider operationStateProvider,
            ILicenseStatusProvider licenseStatusProvider,
            AppShutdownService appShutdownService,
            ILogger<NotifyIconVM> logger)
        {
            this.settings = settings;
            this.mediator = mediator;
            this.operationStateProvider = operationStateProvider;
            this.licenseStatusProvider = licenseStatusProvider;
            this.appShutdownService = appShutdownService;
            this.logger = logger;
        }

        /// <summary>
        /// While a video is recording, any button release over the icon stops the recording.
        /// Otherwise, a left release runs the action chosen in TrayLeftClickAction and marks the
        /// event handled. Any other setting value, or any other button, only logs and leaves the
        /// event unhandled.
        /// </summary>
        [RelayCommand]
        private async Task MouseUp((RoutedEventArgs Args, MouseButton ChangedButton) args)
        {
            if (this.operationStateProvider.CurrentOperation == OperationType.Video)
            {
                logger.LogInformation("Tray Icon: On mouse click when video recording is active");
                // Handled is set before the first await, while the routed event is still being
                // processed.
                args.Args.Handled = true;
                await this.mediator.Send(new StopVideoRecordingCommand());
                return;
            }

            if (args.ChangedButton == MouseButton.Left)
            {
                logger.LogInformation("Tray Icon: On left mouse click");
                switch (this.settings.TrayLeftClickAction)
                {
                    case TrayClickAction.MakeRegionScreenshot:
                        args.Args.Handled = true;
                        await this.mediator.Send(
                            new MakeRegionScreenshotCommand(CommandInvokeType.Other));
                        return;
                    case TrayClickAction.RecordVideo:
                        args.Args.Handled = true;
                        await this.mediator.Send(new RecordVideoCommand());
                        return;
                    case TrayClickAction.MakeScrollingCapture:
                        args.Args.Handled = true;
                        await this.mediator.Send(new MakeScrollingCaptureCommand());
                        return;
                }
            }
            else
            {
                logger.LogInformation("Tray Icon: On right mouse click");
            }
        }

        /// <summary>
        /// A balloon can carry its own click action. Without one, a click opens the settings window
        /// with both flags false, as ShowSettings does.
        /// </summary>
        [RelayCommand]
        private async Task TrayBalloonTipClicked(Action action)
        {
            if (action is not null)
            {
                action();
            }
            else
            {
                await this.mediator.Send(new ShowSettingsWindowCommand(false, false));
            }
        }

        [RelayCommand]
        private void ContextMenuLoaded()
        {
            this.BuyProCommand.NotifyCanExecuteChanged();
            // Hotkey texts are recomputed from settings, which may have changed since the menu was
            // last shown.
            OnPropertyChanged(nameof(MakeScreenshotHotkey));
            OnPropertyChanged(nameof(RecordVideoHotkey));
            OnPropertyChanged(nameof(MakeScrollingCaptureHotkey));
        }

        [RelayCommand]
        private void PopupOpened()
        {
            // Each tooltip is a resource string plus the hotkey's display suffix, rebuilt on this
            // notification.
            OnPropertyChanged(nameof(MakeScreenshotToolTip));
            OnPropertyChanged(nameof(RecordVideoToolTip));
            OnPropertyChanged(nameof(MakeScrollingCaptureToolTip));
        }

        [RelayCommand]
        private Task MakeScreenshot()
        {
            logger.LogInformation("Tray Menu: On make region screenshot");
            return this.mediator.Send(new MakeRegionScreenshotCommand(CommandInvokeType.Other));
        }

        [RelayCommand]
        private Task MakeScrollingCapture()
        {
            logger.LogInformation("Tray Menu: On make scrolling capture");
            return this.mediator.Send(new MakeScrollingCaptureCommand());
        }

        [RelayCommand]
        private Task RecordVideo()
        {
            logger.LogInformation("Tray Menu: On record video");
            return this.mediator.Send(new RecordVideoCommand());
        }

        [RelayCommand]
        private Task History()
        {
            logger.LogInformation("Tray Menu: On history");
            return this.mediator.Send(new OpenHistoryCommand());
        }

        /// <summary>
        /// Enabled only while the license provider reports no Pro license. It opens the settings
        /// window with the first flag set.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanExecuteBuyPro))]
        private async Task BuyPro()
        {
            logger.LogInformation("Tray Menu: On buy pro");
            await this.mediator.Send(new ShowSettingsWindowCommand(true, false));
        }

        private bool CanExecuteBuyPro() => !this.licenseStatusProvider.IsPro;

        [RelayCommand]
        private Task ShowSettings()
        {
            logger.LogInformation("Tray Menu: On settings");
            return this.mediator.Send(new ShowSettingsWindowCommand(false, false));
        }

        /// <summary>
        /// Sends the same request as ShowSettings but with the second flag set.
        /// </summary>
        [RelayCommand]
        private Task About()
        {
            logger.LogInformation("Tray Menu: On about");
            return this.mediator.Send(new ShowSettingsWindowCommand(false, true));
        }

        [RelayCommand]
        private Task CheckForUpdates()
        {
            logger.LogInformation("Tray Menu: On check for updates");
            return this.mediator.Send(new ShowAppUpdateCheckWindowCommand());
        }

        /// <summary>
        /// Hands shutdown to AppShutdownService and returns its task to the command.
        /// </summary>
        [RelayCommand]
        private Task Exit()
        {
            logger.LogInformation("Tray Menu: On exit");
            return this.appShutdownService.ShutdownAsync();
        }
    }
}
