/*
 * View model for the Buy Pro tab. It listens to a license info service and copies the plans with
 * ids "free" and "pro" into bindable names, feature lists and pro billing labels. The generated
 * observable properties raise change notifications. The two feature collections are cleared and
 * refilled in place, so bindings keep the same collection instances.
 */
using System.Collections.ObjectModel;

using Common;
using VelreTix.BackgroundServices;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;

namespace VelreTix
{
    public partial class BuyProTabVM : ObservableObject
    {
        public ObservableCollection<LicenseFeatureDescription> FreeFeatures { get; } = new ObservableCollection<LicenseFeatureDescription>();
        public ObservableCollection<LicenseFeatureDescription> ProFeatures { get; } = new ObservableCollection<LicenseFeatureDescription>();
        [ObservableProperty]
        private bool hasServerData;


        [ObservableProperty]
        private string? freeName;

        [ObservableProperty]
        private string? proName;

        /// <summary>
        /// Starts as yearly; UpdateProperties never changes it, so only the view can switch billing
        /// period.
        /// </summary>
        [ObservableProperty]
        private bool isYearly = true;

        [ObservableProperty]
        private string? monthlyPrice;
        [ObservableProperty]
        private string? monthlyPriceNote;

        [ObservableProperty]
        private string? yearlyPrice;
        [ObservableProperty]
        private string? yearlyPriceNote;


        /// <summary>
        /// The handler is attached here and is not detached anywhere in this class.
        /// </summary>
        public BuyProTabVM(LicenseInfoService licenseInfoService)
        {
            licenseInfoService.Updated += LicenseInfoService_Updated;
        }

        private void LicenseInfoService_Updated(object? sender, LicenseInfoUpdatedEventArgs e)
        {
            UpdateProperties(e.LicenseInfoDto);
        }

        protected void UpdateProperties(LicenseInfoDto? dto)
        {
            // If dto or Plans is null, the plan is null; with duplicate ids the first match wins.
            LicensePlanDto? freePlan = dto?.Plans?.FirstOrDefault(p => p.Id == "free");
            LicensePlanDto? proPlan = dto?.Plans?.FirstOrDefault(p => p.Id == "pro");

            // HasServerData is true only when both plans were found.
            HasServerData = freePlan != null && proPlan != null;

            // An incomplete update returns early and leaves the previous names, features and
            // prices in place. Only HasServerData drops to false.
            if (freePlan == null || proPlan == null)
            {
                return;
            }

            FreeName = freePlan!.Name!;
            ProName = proPlan!.Name!;

            // Clearing before adding replaces the list rather than appending, so repeated updates
            // do not duplicate features; a null Features list leaves the collection empty.
            FreeFeatures.Clear();
            if (freePlan.Features != null)
            {
                foreach (var feature in freePlan.Features)
                {
                    FreeFeatures.Add(new LicenseFeatureDescription(feature.Icon!, feature.Text!));
                }
            }

            ProFeatures.Clear();
            if (proPlan.Features != null)
            {
                foreach (var feature in proPlan.Features)
                {
                    ProFeatures.Add(new LicenseFeatureDescription(feature.Icon!, feature.Text!));
                }
            }

            // Without a Billing block, the four price properties keep their earlier values. A
            // missing Monthly or Yearly entry sets that period's label and note to null.
            if (proPlan.Billing != null)
            {
                MonthlyPrice = proPlan.Billing.Monthly?.Label;
                MonthlyPriceNote = proPlan.Billing.Monthly?.Note;
                YearlyPrice = proPlan.Billing.Yearly?.Label;
                YearlyPriceNote = proPlan.Billing.Yearly?.Note;
            }
        }
    }

    /// <summary>
    /// Immutable icon and text pair shown for one plan feature.
    /// </summary>
    public class LicenseFeatureDescription
    {
        public LicenseFeatureIcon Icon { get; }
        public string Text { get; }

        public LicenseFeatureDescription(LicenseFeatureIcon icon, string text)
        {
            Icon = icon;
            Text = text;
        }
    }

}
