using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Dalvator.Properties;
using Dalvator.SkrApi;

namespace Dalvator;

public partial class LicenseKeyWindowVM : LocalizableObservableObject
{
    private readonly LicenseManager licenseManager;

    public LicenseKeyWindowVM(LicenseManager licenseManager)
    {
        this.licenseManager = licenseManager;
    }

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(ApplyCommand))]
    private string? licenseKey;

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(ApplyCommand))]
    private LicenseKeyWindowState state;

    [ObservableProperty]
    private string? errorMessage;

    private bool CanApply() => State == LicenseKeyWindowState.AwaitingInput && !string.IsNullOrWhiteSpace(LicenseKey);

    /// <summary>
    /// The key text is checked and activated by LicenseManager; any code but Activated shows its
    /// error and lets the user try again.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanApply))]
    private async Task Apply()
    {
        ErrorMessage = null;
        State = LicenseKeyWindowState.Activating;

        var status = await licenseManager.ActivateLicenseKey(LicenseKey!);
        if (status == LicenseKeyStatusCode.Activated)
        {
            State = LicenseKeyWindowState.Activated;
            return;
        }

        ErrorMessage = status switch
        {
            LicenseKeyStatusCode.Revoked or LicenseKeyStatusCode.Invalid => Resources.Settings_LicenseKey_Error_Invalid,
            LicenseKeyStatusCode.Expired => Resources.Settings_LicenseKey_Error_Expired,
            LicenseKeyStatusCode.Taken => Resources.Settings_LicenseKey_Error_Taken,
            LicenseKeyStatusCode.InvalidFormat => Resources.Settings_LicenseKey_Error_InvalidFormat,
            LicenseKeyStatusCode.NetworkError => Resources.Settings_LicenseKey_Error_NetworkError,
            LicenseKeyStatusCode.InvalidResponse => Resources.Settings_LicenseKey_Error_InvalidResponse,
            _ => Resources.Notify_UnknownError
        };
        State = LicenseKeyWindowState.AwaitingInput;
    }
}
