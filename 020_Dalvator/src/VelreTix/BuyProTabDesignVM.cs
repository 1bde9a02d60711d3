/*
 * Design-time view model for the Buy Pro tab that fills its properties from a license_info.json
 * file instead of waiting for the service's Updated event.
 */
using Newtonsoft.Json;
using System.IO;
using System.Windows;

using VelreTix.BackgroundServices;

namespace VelreTix
{
    public class BuyProTabDesignVM : BuyProTabVM
    {
        public BuyProTabDesignVM()
            : base(new LicenseInfoService(null!, Application.Current.Dispatcher, null!))
        {
            // The relative path resolves against the process working directory.
            var licenseInfoDto = JsonConvert.DeserializeObject<LicenseInfoDto>(File.ReadAllText("VelreTix/LicenseInfo/license_info.json"));
            UpdateProperties(licenseInfoDto);
        }
    }
}
