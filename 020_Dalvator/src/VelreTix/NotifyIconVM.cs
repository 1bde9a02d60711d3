/*
 * View model behind the tray icon, its context menu and its popup. CommunityToolkit's RelayCommand
 * attribute turns the private methods into commands, so MouseUp becomes MouseUpCommand. Hotkey
 * text is computed from Settings on each read, and the view reads it again only when
 * ContextMenuLoaded or PopupOpened raise property changes. While a video recording is active, any
 * tray click stops and saves it instead of taking its usual path. Menu actions log and then start
 * a use case or show the settings form.
 */
using AppLogger;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using MessageBox = System.Windows.MessageBox;

namespace VelreTix
{
    public partial class NotifyIconVM : ObservableObject
    {
        /// <summary>
        /// Bare key text such as A+B for menu items; it is empty when no hotkey is set.
        /// </summary>
        public string MakeScreenshotHotkey
        {
            get => GetReadableHotkeysRaw(settings.AreaScreenshotHotkeys);
        }

        public string RecordVideoHotkey
        {
            get => GetReadableHotkeysRaw(settings.RecordVideoHotkeys);
        }

        /// <summary>
        /// The tooltip gets the hotkey in parentheses: keys A and B give the suffix " (A+B)", and
        /// with no hotkey only the label remains.
        /// </summary>
        public string MakeScreenshotToolTip
        {
            get => "Сделать скриншот" + GetReadableHotkeys(settings.AreaScreenshotHotkeys);
        }

        public string RecordVideoToolTip
        {
            get => "Записать видео" + GetReadableHotkeys(settings.RecordVideoHotkeys);
        }

        static string GetReadableHotkeys(HashSet<System.Windows.Forms.Keys>? hotkeys)
        {
            // A null set gives a null Count, so null and empty both match here.
            if (hotkeys?.Count is null or 0)
                return "";

            return " (" + GetReadableHotkeysRaw(hotkeys) + ")";
        }

        static string GetReadableHotkeysRaw(HashSet<System.Windows.Forms.Keys>? hotkeys)
        {
            if (hotkeys?.Count is null or 0)
                return "";

            return string.Join<string>("+", Forms.HKCapturingTextBox.GetReadableKeys(hotkeys));
        }

        /// <summary>
        /// Dependencies are stored as given, with no null checks.
        /// </summary>
        readonly Forms.SettingsForm mainForm;
        readonly Settings settings;
        readonly NotificationService notificationService;
        readonly IIPCProxy screenshotModule;
        readonly IIPCProxy videoModule;

        public NotifyIconVM(
            Forms.SettingsForm mainForm,
            Settings settings,
            NotificationService notificationService,
            IIPCProxy screenshotModule,
            IIPCProxy videoModule)
        {
            this.mainForm = mainForm;
            this.settings = settings;
            this.notificationService = notificationService;
            this.screenshotModule = screenshotModule;
            this.videoModule = videoModule;
        }

        [RelayCommand]
        private async Task MouseUp((RoutedEventArgs e, MouseButton mouseButton) args)
        {
            if (UseCases.MakeVideoUseCase.IsActive)
            {
                Logger.Info("Tray Icon: On mouse click when video recording is active");

                // This is set before the first await, so it is already visible when NotifyIcon
                // checks e.Handled right after Execute returns, and that handler then skips
                // closing the popup.
                args.e.Handled = true;
                await new StopRecordingAndSaveVideoUseCase(videoModule).Execute();
                return;
            }

            if (args.mouseButton == MouseButton.Left)
                Logger.Info("Tray Icon: On left mouse click");
            else
                Logger.Info("Tray Icon: On right mouse click");
        }

        [RelayCommand]
        private void TrayBalloonTipClicked(Action? action)
        {
            if (action != null)
                action();
            else
                mainForm.ShowForm();
        }

        [RelayCommand]
        private void ContextMenuLoaded()
        {
            // Re-evaluates CanExecuteBuyPro so the Buy Pro item follows the current pro status
            // each time the menu loads.
            BuyProCommand.NotifyCanExecuteChanged();
            OnPropertyChanged(nameof(MakeScreenshotHotkey));
            OnPropertyChanged(nameof(RecordVideoHotkey));
        }

        [RelayCommand]
        private void PopupOpened()
        {
            OnPropertyChanged(nameof(MakeScreenshotToolTip));
            OnPropertyChanged(nameof(RecordVideoToolTip));
        }

        [RelayCommand]
        private Task MakeScreenshot()
        {
            Logger.Info("Tray Menu: On make region screenshot");
            return new SkrSlaveApp.MakeRegionScreenshotUseCase(mainForm, settings, screenshotModule).Execute();
        }

        [RelayCommand]
        private Task RecordVideo()
        {
            Logger.Info("Tray Menu: On record video");
            // ProStatus.Active is read at the moment the command runs.
            return new UseCases.MakeVideoUseCase(mainForm, settings, ProStatus.Active, notificationService, videoModule, screenshotModule, CommonActions.NotifyUser).Execute();
        }

        [RelayCommand]
        private Task SendFile()
        {
            Logger.Info("Tray Menu: On send file");
            return new UseCases.SendDiskFileUseCase(mainForm, settings, null).Execute();
        }

        [RelayCommand]
        private void History()
        {
            Logger.Info("Tray Menu: On history");
            new HistoryOpenUseCase(settings.AppId).Execute();
        }

        [RelayCommand(CanExecute = nameof(CanExecuteBuyPro))]
        private void BuyPro()
        {
            Logger.Info("Tray Menu: On buy pro");
            mainForm.ShowForm();
            CommonActions.OpenBuyProTab();
        }

        /// <summary>
        /// Buy Pro is available only while pro status is not active.
        /// </summary>
        private bool CanExecuteBuyPro() => !ProStatus.Active;

        [RelayCommand]
        private void Settings()
        {
            Logger.Info("Tray Menu: On settings");
            mainForm.ShowForm();
        }

        [RelayCommand]
        private void About()
        {
            Logger.Info("Tray Menu: On about");
            var aboutForm = new Forms.AboutForm(settings, screenshotModule);

            aboutForm.OnLicenseDisconnected += (isOk) =>
            {
                // The callback is posted rather than run inline, and only a successful disconnect
                // switches the main form to the non-pro state.
                SynchronizationContext.Current.Post((_) =>
                {
                    if (isOk)
                        mainForm.SetProState(false);
                }, null);
            };

            aboutForm.Show();
        }

        [RelayCommand]
        private void Exit()
        {
            Logger.Info("Tray Menu: On exit");
            // The finally block makes the WPF shutdown run even if the WinForms exit throws.
            try { System.Windows.Forms.Application.Exit(); /*close winforms app*/ }
            finally { Application.Current.Shutdown(); /*close wpf app*/ }
        }
    }

    public class NotifyIconDesignVM : NotifyIconVM
    {
        /// <summary>
        /// Passes null for every dependency, so members that read settings or the forms would
        /// dereference null on this instance.
        /// </summary>
        public NotifyIconDesignVM() : base(null, null, null, null, null) { }
    }
}
