/*
 * Builds a design-time view model for the Buy Pro tab from sample license data in a JSON file. The
 * file is read by a relative path, so the result depends on the working directory at design time.
 */
using System;
using System.IO;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using VelreTix.BackgroundServices;

namespace VelreTix;

public sealed class BuyProTabVMDesignFactory : DesignFactory<BuyProTabVM>
{
    public override BuyProTabVM Create(IServiceProvider sp)
    {
        BuyProTabVM viewModel = ActivatorUtilities.CreateInstance<BuyProTabVM>(sp, []);
        LicenseInfoDto licenseInfo = JsonConvert.DeserializeObject<LicenseInfoDto>(
            File.ReadAllText("VelreTix/LicenseInfo/license_info.json"));
        viewModel.UpdateProperties(licenseInfo);
        return viewModel;
    }
}
