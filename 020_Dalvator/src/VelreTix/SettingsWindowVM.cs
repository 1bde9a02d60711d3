/*
 * Backs a settings window: it exposes the shared Settings object, child view models and three
 * option lists (screenshot format, JPEG quality, video quality), plus relay commands that open
 * dialogs, send mediator requests or call the license manager. The constructor stores its
 * dependencies, subscribes to the settings-changed and license-changed events and then calls
 * UpdateProperties, which both event handlers also call. UpdateProperties refreshes the license
 * state and window title, then rebuilds each option list while keeping the chosen value in
 * Settings. Tabs are chosen by plain index; the commands set 4 or 5, and UpdateProperties moves 5
 * to 4 once the license turns Pro.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MediatR;
using VelreTix.Commands;
using VelreTix.Properties;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace VelreTix
{
    public partial class SettingsWindowVM : ObservableObject
    {
        private readonly SettingsManager settingsManager;
        private readonly IMediator mediator;
        private readonly LicenseManager licenseManager;
        private readonly ScreenshotFileFormatsProvider screenshotFileFormatsProvider;
        private readonly JpegQualityLevelsProvider jpegQualityLevelsProvider;
        private readonly VideoQualityLevelsProvider videoQualityLevelsProvider;
        private readonly ClipboardService clipboardService;
        /// <summary>
        /// Has no backing field and reads through to the manager, so edits bound to it change the
        /// manager's own object; UpdateProperties raises its change notification by name.
        /// </summary>
        public Settings Settings => settingsManager.Settings;
        public AppInfoProvider AppInfoProvider { get; }
        public SelectAudioDevicesVM SelectAudioDevicesVM { get; }
        public SelectCameraDevicesVM SelectCameraDevicesVM { get; }
        public BuyProTabVM BuyProTabVM { get; }
        /// <summary>
        /// These three collections are created once and only cleared and refilled by
        /// UpdateProperties, so bindings to them stay attached to the same instances.
        /// </summary>
        public ObservableCollection<SelectionItem<ScreenshotFileFormat>> ScreenshotFileFormats { get; } = new ObservableCollection<SelectionItem<ScreenshotFileFormat>>();
        public ObservableCollection<SelectionItem<int>> JpegQualityLevels { get; } = new ObservableCollection<SelectionItem<int>>();
        public ObservableCollection<SelectionItem<VideoQualityLevel>> VideoQualityLevels { get; } = new ObservableCollection<SelectionItem<VideoQualityLevel>>();
        public SettingsWindowVM(SettingsManager settingsManager,
            IMediator mediator,
            AppInfoProvider appInfoProvider,
            LicenseManager licenseManager,
            ScreenshotFileFormatsProvider screenshotFileFormatsProvider,
            JpegQualityLevelsProvider jpegQualityLevelsProvider,
            VideoQualityLevelsProvider videoQualityLevelsProvider,
            SelectAudioDevicesVM selectAudioDevicesVM,
            SelectCameraDevicesVM selectCameraDevicesVM,
            ClipboardService clipboardService,
            BuyProTabVM buyProTabVM)
        {
            this.settingsManager = settingsManager;
            this.mediator = mediator;
            this.AppInfoProvider = appInfoProvider;
            this.licenseManager = licenseManager;
            this.screenshotFileFormatsProvider = screenshotFileFormatsProvider;
            this.jpegQualityLevelsProvider = jpegQualityLevelsProvider;
            this.videoQualityLevelsProvider = videoQualityLevelsProvider;
            this.SelectAudioDevicesVM = selectAudioDevicesVM;
            this.SelectCameraDevicesVM = selectCameraDevicesVM;
            this.clipboardService = clipboardService;
            this.BuyProTabVM = buyProTabVM;
            // Set through the field before UpdateProperties runs, because the window title built
            // there reads Version.
            version = appInfoProvider.Version.ToString();
            // Handlers are attached before the first UpdateProperties call, so the constructor and
            // later changes go through the same refresh path.
            settingsManager.SettingsChanged += SettingsManager_SettingsChanged;
            licenseManager.LicenseActivationTypeChanged += LicenseManager_LicenseActivationTypeChanged;
            UpdateProperties();
        }

        #region Properties

        [ObservableProperty]
        private string windowTitle;
        [ObservableProperty]
        private int selectedTabIndex = 1;
        [ObservableProperty]
        private string version;
        [ObservableProperty]
        private bool isPro;
        [ObservableProperty]
        private LicenseActivationType licenseActivationType;
        [ObservableProperty]
        private string licenseDisplayName;
        [ObservableProperty]
        private bool isJpegSelected;

        #endregion

        #region Commands

        [RelayCommand]
        private void SwitchToBuyProTab()
        {
            // Index 5 is the tab UpdateProperties leaves for index 4 when the license becomes Pro.
            SelectedTabIndex = 5;
        }
        [RelayCommand]
        private void SwitchToAboutTab()
        {
            SelectedTabIndex = 4;
        }
        [RelayCommand]
        private void SelectScreenshotSaveFolder(System.Windows.Window owner)
        {
            // The dialog opens at the current screenshot path; a null result or a path rejected by
            // PathIsOkChecker leaves both the setting and the saved file unchanged.
            var saveFolder = new SelectFolderDialog().ShowDialog(owner, Settings.ScreenshotSavePath, Resources.SelectSaveFolder_WindowTitle);
            if (saveFolder != null
                && new PathIsOkChecker(saveFolder).Check())
            {
                Settings.ScreenshotSavePath = saveFolder;
                // Persists at once rather than waiting for a call to SaveSettings.
                settingsManager.SaveSettings();
            }
        }
        [RelayCommand]
        private void SelectVideoSaveFolder(System.Windows.Window owner)
        {
            // Same flow as the screenshot folder, but it reads and writes VideoSavePath.
            var saveFolder = new SelectFolderDialog().ShowDialog(owner, Settings.VideoSavePath, Resources.SelectSaveFolder_WindowTitle);
            if (saveFolder != null
                && new PathIsOkChecker(saveFolder).Check())
            {
                Settings.VideoSavePath = saveFolder;
                settingsManager.SaveSettings();
            }
        }
        [RelayCommand]
        private async Task CheckForUpdates()
        {
            await mediator.Send(new ShowAppUpdateCheckWindowCommand());
        }
        [RelayCommand]
        private async Task ReportError()
        {
            await mediator.Send(new UploadLogsToCloudCommand());
        }
        [RelayCommand]
        private void CopyAppIdToClipboard()
        {
            clipboardService.SetText(AppInfoProvider.AppId);
        }
        [RelayCommand]
        private void BuySubscription()
        {
            // Passes the yearly or monthly choice from the buy tab, while OpenSubscriptionPlans
            // calls the overload with no argument.
            licenseManager.BuySubscription(BuyProTabVM.IsYearly);
        }
        [RelayCommand]
        private void OpenSubscriptionPlans()
        {
            licenseManager.BuySubscription();
        }
        [RelayCommand]
        private void ActivateExistingSubscription()
        {
            licenseManager.ActivateExistingSubscription();
        }
        [RelayCommand]
        private async Task EnterLicenseKey()
        {
            await mediator.Send(new ShowLicenseKeyWindowCommand());
        }
        [RelayCommand]
        private Task DisconnectLicenseKey()
        {
            // Returns the task so that the generated async command awaits the deactivation.
            return licenseManager.DeactivateLicenseKey();
        }
        [RelayCommand]
        private Task OpenUrl(string url)
        {
            return mediator.Send(new OpenUrlInBrowserCommand(url));
        }
        [RelayCommand]
        private Task EditScreenshotFileNameTemplate()
        {
            // The flag is true for the screenshot template and false for the video template below.
            return mediator.Send(new ShowFileNameTemplateWindowCommand(true));
        }
        [RelayCommand]
        private Task EditVideoFileNameTemplate()
        {
            return mediator.Send(new ShowFileNameTemplateWindowCommand(false));
        }

        #endregion

        #region Event Handlers

        private void SettingsManager_SettingsChanged(object sender, SettingsChangedEventArgs e)
        {
            UpdateProperties();
        }
        private void LicenseManager_LicenseActivationTypeChanged(object sender, EventArgs e)
        {
            UpdateProperties();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Public so the window can persist edits made through bindings on Settings, which are not
        /// saved one by one.
        /// </summary>
        public void SaveSettings()
        {
            settingsManager.SaveSettings();
        }

        private void UpdateProperties()
        {
            // Compares against the stored value so the tab redirect happens only on a change; for
            // example, if the user is on tab 5 and the license becomes Pro, IsPro turns true and
            // the tab moves to 4.
            if (IsPro != licenseManager.IsPro)
            {
                IsPro = licenseManager.IsPro;
                if (IsPro && SelectedTabIndex == 5)
                {
                    SelectedTabIndex = 4;
                }
            }
            LicenseActivationType = licenseManager.LicenseActivationType;
            LicenseDisplayName = licenseManager.GetDisplayName();
            // Produces "{AppName} {Version}", with " - " and the Pro title text appended only when
            // IsPro is true.
            WindowTitle = $"{Resources.AppName} {Version}{(IsPro ? $" - {Resources.Settings_WindowTitle_Pro}" : "")}";
            // The selected format is kept before the list is cleared and written back afterwards,
            // so any change to it that a bound selector makes while its list is empty or partly
            // filled is undone.
            var saveFormat = Settings.ScreenshotFileFormat;
            ScreenshotFileFormats.Clear();
            // Every format is marked accessible with a fixed true, unlike the JPEG and video
            // levels, which ask their providers through IsAccessible.
            foreach (var item in screenshotFileFormatsProvider.GetSupportedFormats()
                .Select(x => new SelectionItem<ScreenshotFileFormat>(x, screenshotFileFormatsProvider.GetDisplayName(x), true)))
            {
                ScreenshotFileFormats.Add(item);
            }
            Settings.ScreenshotFileFormat = saveFormat;
            // Computed from the restored format, so it reflects the user's choice rather than
            // anything set during the rebuild.
            IsJpegSelected = Settings.ScreenshotFileFormat == ScreenshotFileFormat.Jpeg;
            // The same save and restore as for the format protects the JPEG quality setting while
            // its list is rebuilt.
            var jpegQualityLevel = Settings.JpegQualityLevel;
            JpegQualityLevels.Clear();
            // Levels are listed highest first; for example, supported levels 50, 75 and 100 appear
            // as 100, 75, 50.
            foreach (var item in jpegQualityLevelsProvider.GetSupportedJpegQualityLevels().OrderByDescending(x => x)
                .Select(x => new SelectionItem<int>(x, jpegQualityLevelsProvider.GetDisplayName(x), jpegQualityLevelsProvider.IsAccessible(x))))
            {
                JpegQualityLevels.Add(item);
            }
            Settings.JpegQualityLevel = jpegQualityLevel;
            // The video quality is saved and restored around its rebuild in the same way.
            var videoQualityLevel = Settings.VideoQualityLevel;
            VideoQualityLevels.Clear();
            foreach (var item in videoQualityLevelsProvider.GetSupportedVideoQualityLevels()
                .Select(x => new SelectionItem<VideoQualityLevel>(x, videoQualityLevelsProvider.GetDisplayName(x), videoQualityLevelsProvider.IsAccessible(x))))
            {
                VideoQualityLevels.Add(item);
            }
            Settings.VideoQualityLevel = videoQualityLevel;
            // Raised last so bindings to nested Settings values read the restored selections.
            OnPropertyChanged(nameof(Settings));
        }

        #endregion
    }
}
