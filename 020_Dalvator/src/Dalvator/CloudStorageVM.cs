/*
 * Presents cloud storage usage as size texts, a percentage and a visibility flag for a link to get
 * more storage. Quota updates from UserQuotaService and CanBuy changes on LicenseInfoVM both rerun
 * UpdateProperties, which derives every displayed value from usedBytes and totalBytes. The design
 * factory fills those fields directly and calls UpdateProperties so the designer shows sample
 * values.
 */
using System;

using Common;

using CommunityToolkit.Mvvm.ComponentModel;

using Dalvator;
using Dalvator.BackgroundServices;
using Dalvator.Properties;

using Microsoft.Extensions.DependencyInjection;

namespace Dalvator;

public sealed class CloudStorageVMDesignFactory : DesignFactory<CloudStorageVM>
{
   public override CloudStorageVM Create(IServiceProvider sp)
   {
      var vm = ActivatorUtilities.CreateInstance<CloudStorageVM>(sp);

      // Arbitrary non-zero display values (~66 TB used of 100 TB)
      vm.usedBytes = 72_897_620_921_548;
      vm.totalBytes = 109_951_162_777_600;
      vm.UpdateProperties();

      return vm;
   }
}

public partial class CloudStorageVM : LocalizableObservableObject
{
   private const double GetMoreStorageLinkUsagePercentThreshold = 80;
   private readonly LicenseInfoVM licenseInfoVM;

   /// <summary>
   /// Internal so the design factory can set them. At runtime they are written only by the quota
   /// handler before UpdateProperties runs.
   /// </summary>
   internal long usedBytes;
   internal long totalBytes;

   public CloudStorageVM(UserQuotaService userQuotaService, LicenseInfoVM licenseInfoVM)
   {
      this.licenseInfoVM = licenseInfoVM;

      userQuotaService.Updated += UserQuotaService_Updated;
      licenseInfoVM.PropertyChanged += LicenseInfoVM_PropertyChanged;

      UpdateProperties();
   }

   [ObservableProperty]
   public partial bool IsVisible { get; set; }

   [ObservableProperty]
   public partial string UsedSizeText { get; set; }

   [ObservableProperty]
   public partial string TotalSizeText { get; set; }

   [ObservableProperty]
   public partial double UsagePercent { get; set; }

   [ObservableProperty]
   public partial bool IsGetMoreStorageLinkVisible { get; set; }

   private void UserQuotaService_Updated(object? sender, UserQuotaUpdatedEventArgs e)
   {
      usedBytes = e.Quota.CloudStorageUsed;
      totalBytes = e.Quota.CloudStorageTotal;
      UpdateProperties();
   }

   private void LicenseInfoVM_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
   {
      if (e.PropertyName == nameof(LicenseInfoVM.CanBuy))
      {
         UpdateProperties();
      }
   }

   internal void UpdateProperties()
   {
      // A zero or negative total hides the panel and avoids dividing by zero, and the remaining
      // properties keep their previous values.
      IsVisible = totalBytes > 0;
      if (!IsVisible)
         return;

      UsedSizeText = FormatSize(usedBytes);
      TotalSizeText = FormatSize(totalBytes);
      // With the design values, 72_897_620_921_548 / 109_951_162_777_600 * 100 gives about 66.3.
      // The clamp caps the result at 100 when used exceeds total.
      UsagePercent = MathEx.Clamp((double)usedBytes / totalBytes * 100, 0, 100);
      // The link needs both high usage and CanBuy, which is why CanBuy changes also trigger a
      // recompute.
      IsGetMoreStorageLinkVisible = UsagePercent >= GetMoreStorageLinkUsagePercentThreshold && licenseInfoVM.CanBuy;
   }

   private static string FormatSize(long bytes)
   {
      if (bytes < 0)
         bytes = 0;
      double value = bytes;
      string unit = Resources.Unit_B;
      // Divides by 1024 while the value stays at or above 1024, stopping at TB. For example, 1536
      // becomes 1.5 KB and 1_048_576 becomes exactly 1 MB.
      if (value >= 1024)
      {
         value /= 1024;
         unit = Resources.Unit_KB;
      }
      if (value >= 1024)
      {
         value /= 1024;
         unit = Resources.Unit_MB;
      }
      if (value >= 1024)
      {
         value /= 1024;
         unit = Resources.Unit_GB;
      }
      if (value >= 1024)
      {
         value /= 1024;
         unit = Resources.Unit_TB;
      }
      // "0.#" shows at most one decimal and drops it for whole numbers, using the current
      // culture's separator.
      return $"{value:0.#} {unit}";
   }
}
