using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using Dalvator.BackgroundServices;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;

namespace Dalvator;

/// <summary>
/// Licence state for views and services. A free user can always buy; a Pro user can when the
/// current plan of the latest LicenseInfoDto lists plans to upgrade to.
/// </summary>
public partial class LicenseInfoVM : ObservableObject
{
    private readonly ILicenseStatusProvider licenseStatusProvider;
    private LicenseInfoDto? licenseInfo;

    [ObservableProperty]
    private bool isPro;

    [ObservableProperty]
    private bool canBuy;

    /// <summary>
    /// Billing period of the Buy Pro tab's toggle; yearly is preselected until the user switches.
    /// </summary>
    [ObservableProperty]
    private bool isYearly = true;

    public LicenseInfoVM(LicenseInfoService licenseInfoService, ILicenseStatusProvider licenseStatusProvider)
    {
        this.licenseStatusProvider = licenseStatusProvider;

        licenseInfoService.Updated += (_, e) => Update(e.LicenseInfo);
        licenseStatusProvider.IsProChanged += (_, _) => UpdateProperties();
        licenseStatusProvider.CurrentPlanIdChanged += (_, _) => UpdateProperties();

        UpdateProperties();
    }

    internal void Update(LicenseInfoDto? dto)
    {
        licenseInfo = dto;
        UpdateProperties();
    }

    private void UpdateProperties()
    {
        IsPro = licenseStatusProvider.IsPro;
        CanBuy = !IsPro || licenseInfo?.Plans?.FirstOrDefault(p => p.Id == licenseStatusProvider.CurrentPlanId)?.UpgradeToPlanIds?.Count > 0;
    }
}

public sealed class LicenseInfoVMDesignFactory : DesignFactory<LicenseInfoVM>
{
    /// <summary>
    /// Feeds a sample catalogue of a free plan that upgrades to Pro.
    /// </summary>
    public override LicenseInfoVM Create(IServiceProvider sp)
    {
        var vm = ActivatorUtilities.CreateInstance<LicenseInfoVM>(sp);
        vm.Update(JsonConvert.DeserializeObject<LicenseInfoDto>(
            """{"plans":[{"id":"free","name":"Free","upgradeToPlanIds":["pro"]},{"id":"pro","name":"Pro"}]}"""));
        return vm;
    }
}
