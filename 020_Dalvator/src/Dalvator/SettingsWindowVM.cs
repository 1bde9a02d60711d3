/*
 * Serves as the view model for a settings window. It exposes the shared Settings object and child
 * view models for binding, and turns button clicks into relay commands that either send MediatR
 * requests or call the licence manager. Construction, every settings change and every licence
 * activation type change all run UpdateProperties, which recomputes the licence state and title,
 * refills each option list in place and then re-announces Settings. Folder choices are validated,
 * written into Settings and saved at once, while SaveSettings lets callers save other edits.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Dalvator.Commands;
using Dalvator.Common;
using Dalvator.Properties;
using KeyboardHook;
using MediatR;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Dalvator;

public partial class SettingsWindowVM : LocalizableObservableObject
{
    private readonly SettingsManager settingsManager;
    private readonly IMediator mediator;
    private readonly LicenseManager licenseManager;
    private readonly LanguagesProvider languagesProvider;
    private readonly ScreenshotFileFormatsProvider screenshotFileFormatsProvider;
    private readonly JpegQualityLevelsProvider jpegQualityLevelsProvider;
    private readonly VideoQualityLevelsProvider videoQualityLevelsProvider;
    private readonly ClipboardService clipboardService;

    /// <summary>
    /// Version is filled before UpdateProperties runs because the window title is built from it,
    /// and the event handlers are attached before the first refresh.
    /// </summary>
    public SettingsWindowVM(
        SettingsManager settingsManager,
        IMediator mediator,
        AppInfoProvider appInfoProvider,
        LicenseManager licenseManager,
        LanguagesProvider languagesProvider,
        ScreenshotFileFormatsProvider screenshotFileFormatsProvider,
        JpegQualityLevelsProvider jpegQualityLevelsProvider,
        VideoQualityLevelsProvider videoQualityLevelsProvider,
        SelectAudioDevicesVM selectAudioDevicesVM,
        SelectCameraDevicesVM selectCameraDevicesVM,
        ClipboardService clipboardService,
        KeyboardHotkeyMonitor keyboardHotkeyMonitor,
        LicenseInfoVM licenseInfoVM,
        CloudStorageVM cloudStorageVM)
    {
        this.settingsManager = settingsManager;
        this.mediator = mediator;
        AppInfoProvider = appInfoProvider;
        this.licenseManager = licenseManager;
        this.languagesProvider = languagesProvider;
        this.screenshotFileFormatsProvider = screenshotFileFormatsProvider;
        this.jpegQualityLevelsProvider = jpegQualityLevelsProvider;
        this.videoQualityLevelsProvider = videoQualityLevelsProvider;
        SelectAudioDevicesVM = selectAudioDevicesVM;
        SelectCameraDevicesVM = selectCameraDevicesVM;
        this.clipboardService = clipboardService;
        KeyboardHotkeyMonitor = keyboardHotkeyMonitor;
        LicenseInfoVM = licenseInfoVM;
        CloudStorageVM = cloudStorageVM;

        version = appInfoProvider.Version.ToString();
        // The namespace-qualified name reaches the static flag on the type, since inside this
        // class the bare name AppInfoProvider means the instance property.
        isSolvivio = Dalvator.AppInfoProvider.IsSolvivio;

        settingsManager.SettingsChanged += SettingsManager_SettingsChanged;
        licenseManager.LicenseActivationTypeChanged += LicenseManager_LicenseActivationTypeChanged;

        UpdateProperties();
    }

    /// <summary>
    /// Read through the manager on every access, so bindings see whatever object the manager holds
    /// once UpdateProperties raises a change for this property.
    /// </summary>
    public Settings Settings => settingsManager.Settings;

    /// <summary>
    /// Evaluated on every read, so support for this warning follows whether windows can currently
    /// be hidden from capture.
    /// </summary>
    public bool IsMutedMicrophoneWarningSupported => WindowCaptureExclusion.CanHideWindowsFromCapture();

    public AppInfoProvider AppInfoProvider { get; }

    public SelectAudioDevicesVM SelectAudioDevicesVM { get; }

    public SelectCameraDevicesVM SelectCameraDevicesVM { get; }

    public KeyboardHotkeyMonitor KeyboardHotkeyMonitor { get; }

    public LicenseInfoVM LicenseInfoVM { get; }

    public CloudStorageVM CloudStorageVM { get; }

    [ObservableProperty]
    private string windowTitle;

    /// <summary>
    /// The commands below use index 4 for the About tab and index 5 for the Buy Pro tab, so these
    /// numbers must match the tab order in the view.
    /// </summary>
    [ObservableProperty]
    private int selectedTabIndex = 1;

    [ObservableProperty]
    private string version;

    [ObservableProperty]
    private bool isSolvivio;

    [ObservableProperty]
    private bool isPro;

    /// <summary>
    /// Free, licence key or subscription, for the About and Buy Pro tabs.
    /// </summary>
    [ObservableProperty]
    private LicenseActivationType licenseActivationType;

    /// <summary>
    /// Set only in UpdateProperties, so it reflects the screenshot format as of the last refresh.
    /// </summary>
    [ObservableProperty]
    private bool isJpegSelected;

    /// <summary>
    /// Each list is created once and later cleared and refilled, so bound controls keep the same
    /// collection instance.
    /// </summary>
    public ObservableCollection<SelectionItem<string>> Languages { get; } = [];

    public ObservableCollection<SelectionItem<ScreenshotFileFormat>> ScreenshotFileFormats { get; } = [];

    public ObservableCollection<SelectionItem<int>> JpegQualityLevels { get; } = [];

    public ObservableCollection<SelectionItem<VideoQualityLevel>> VideoQualityLevels { get; } = [];

    public ObservableCollection<SelectionItem<TrayClickAction>> TrayClickActions { get; } = [];

    [RelayCommand]
    private void SwitchToBuyProTab()
    {
        SelectedTabIndex = 5;
    }

    [RelayCommand]
    private void SwitchToAboutTab()
    {
        SelectedTabIndex = 4;
    }

    [RelayCommand]
    private void SelectScreenshotSaveFolder(Window owner)
    {
        // Passing the current path and a setter lets one helper serve both the screenshot folder
        // and the video folder.
        SelectSaveFolder(owner, Settings.ScreenshotSavePath, path => Settings.ScreenshotSavePath = path);
    }

    [RelayCommand]
    private void SelectVideoSaveFolder(Window owner)
    {
        SelectSaveFolder(owner, Settings.VideoSavePath, path => Settings.VideoSavePath = path);
    }

    [RelayCommand]
    private Task CheckForUpdates()
    {
        return mediator.Send(new ShowAppUpdateCheckWindowCommand());
    }

    [RelayCommand]
    private Task ReportError()
    {
        return mediator.Send(new UploadLogsToCloudCommand());
    }

    [RelayCommand]
    private void CopyAppIdToClipboard()
    {
        clipboardService.SetText(AppInfoProvider.AppId);
    }

    [RelayCommand]
    private void BuySubscription(string planId)
    {
        // The plan comes from the command parameter, and the billing period follows the yearly
        // toggle held by LicenseInfoVM.
        licenseManager.BuySubscription(planId, isYearly: LicenseInfoVM.IsYearly);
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
    private Task ManageSubscription()
    {
        // The resource value is passed through ProductUrl.Resolve before it is sent to be opened.
        return mediator.Send(new OpenUrlInBrowserCommand(
            ProductUrl.Resolve(ProductResources.Settings_BuyPro_ManageSubscriptionUrl)));
    }

    [RelayCommand]
    private Task EnterLicenseKey()
    {
        return mediator.Send(new ShowLicenseKeyWindowCommand());
    }

    [RelayCommand]
    private Task DeactivateLicenseKey()
    {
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
        // The flag tells the template window to edit the screenshot template; the video command
        // below sends false.
        return mediator.Send(new ShowFileNameTemplateWindowCommand(isScreenshotTemplate: true));
    }

    [RelayCommand]
    private Task EditVideoFileNameTemplate()
    {
        return mediator.Send(new ShowFileNameTemplateWindowCommand(isScreenshotTemplate: false));
    }

    /// <summary>
    /// Both event handlers route to the same full refresh, whatever changed.
    /// </summary>
    private void SettingsManager_SettingsChanged(object? sender, SettingsChangedEventArgs e)
    {
        UpdateProperties();
    }

    private void LicenseManager_LicenseActivationTypeChanged(object? sender, EventArgs e)
    {
        UpdateProperties();
    }

    public void SaveSettings()
    {
        settingsManager.SaveSettings();
    }

    private void UpdateProperties()
    {
        // IsPro is assigned before the title is built because the title reads it. For example, a
        // free licence with Version 2.0 gives the app name followed by 2.0, and Pro appends a dash
        // and the Pro suffix.
        IsPro = licenseManager.IsPro;
        LicenseActivationType = licenseManager.LicenseActivationType;
        WindowTitle = $"{ProductResources.AppName} {Version}{(IsPro ? $" - {Resources.Settings_WindowTitle_ProSuffix}" : string.Empty)}";

        // Clearing a list that a selector is bound to can reset its selected value through the
        // binding. The current language is therefore captured first and written back after the
        // refill.
        var lastSelectedLanguage = Settings.Language;
        Languages.Clear();
        foreach (var item in LanguagesProvider.SupportedLanguages
                     .Select(x => new SelectionItem<string>(x, languagesProvider.GetDisplayName(x))))
        {
            Languages.Add(item);
        }
        Settings.Language = lastSelectedLanguage;

        var screenshotFileFormat = Settings.ScreenshotFileFormat;
        ScreenshotFileFormats.Clear();
        foreach (var item in ScreenshotFileFormatsProvider.SupportedFormats
                     .Select(x => new SelectionItem<ScreenshotFileFormat>(x, screenshotFileFormatsProvider.GetDisplayName(x))))
        {
            ScreenshotFileFormats.Add(item);
        }
        Settings.ScreenshotFileFormat = screenshotFileFormat;
        // Computed after the format is restored, so it sees the kept value rather than any reset
        // caused by clearing the list.
        IsJpegSelected = Settings.ScreenshotFileFormat == ScreenshotFileFormat.Jpeg;

        var jpegQualityLevel = Settings.JpegQualityLevel;
        JpegQualityLevels.Clear();
        // Levels are sorted highest first, so supported levels 60, 80 and 100 appear as 100, 80
        // and 60. Each item also carries whether the provider marks that level accessible.
        foreach (var item in JpegQualityLevelsProvider.SupportedLevels
                     .OrderByDescending(x => x)
                     .Select(x => new SelectionItem<int>(x, jpegQualityLevelsProvider.GetDisplayName(x), jpegQualityLevelsProvider.IsAccessible(x))))
        {
            JpegQualityLevels.Add(item);
        }
        Settings.JpegQualityLevel = jpegQualityLevel;

        var videoQualityLevel = Settings.VideoQualityLevel;
        VideoQualityLevels.Clear();
        // Like the JPEG levels, each video level carries its accessibility flag, but the levels
        // keep the provider's order.
        foreach (var item in VideoQualityLevelsProvider.SupportedLevels
                     .Select(x => new SelectionItem<VideoQualityLevel>(x, videoQualityLevelsProvider.GetDisplayName(x), videoQualityLevelsProvider.IsAccessible(x))))
        {
            VideoQualityLevels.Add(item);
        }
        Settings.VideoQualityLevel = videoQualityLevel;

        var trayLeftClickAction = Settings.TrayLeftClickAction;
        TrayClickActions.Clear();
        // The tray options are a fixed set of four, rebuilt on each refresh so their labels are
        // read from resources again.
        TrayClickActions.Add(new SelectionItem<TrayClickAction>(TrayClickAction.ShowPanel, Resources.Settings_General_Tray_ShowPanel));
        TrayClickActions.Add(new SelectionItem<TrayClickAction>(TrayClickAction.MakeRegionScreenshot, Resources.Settings_General_Tray_MakeRegionScreenshot));
        TrayClickActions.Add(new SelectionItem<TrayClickAction>(TrayClickAction.RecordVideo, Resources.Settings_General_Tray_RecordVideo));
        TrayClickActions.Add(new SelectionItem<TrayClickAction>(TrayClickAction.MakeScrollingCapture, Resources.Settings_General_Tray_MakeScrollingCapture));
        Settings.TrayLeftClickAction = trayLeftClickAction;

        // Raising a change for Settings makes bindings re-read every settings value, including the
        // ones restored above.
        OnPropertyChanged(nameof(Settings));
    }

    private void SelectSaveFolder(Window owner, string? currentPath, Action<string> setPath)
    {
        var dialog = new SelectFolderDialog();

        var filePath = dialog.ShowDialog(owner, currentPath, Resources.SelectSaveFolder_WindowTitle);
        // A null path is treated as a cancelled dialog and leaves the setting unchanged.
        if (filePath is null)
            return;

        // A folder that is not writable is rejected with a warning, and the previous path is kept.
        if (!FileHelpers.IsDirectoryWritable(filePath))
        {
            MessageBox.Show(owner, Resources.SelectSaveFolder_FolderNotWritable,
                ProductResources.AppName, MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        setPath(filePath);
        // The chosen folder is saved immediately instead of waiting for SaveSettings to be called.
        settingsManager.SaveSettings();
    }
}
