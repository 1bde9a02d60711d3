using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Dalvator.BackgroundServices;
using Newtonsoft.Json;
using Xunit;

namespace Dalvator.Tests;

// Settings holds WPF types (Color, Rect, Key), which can't load here, so SettingsStorage,
// SettingsManager, SettingsNormalizer and ProSettingsEnforcer itself are not tested; the Pro caps
// are tested in the level providers the enforcer applies.
public class SettingsLicenseTests
{
    [Fact]
    public void FreeUserGetsJpegUpTo80AndVideoUpToHdProGetsAll()
    {
        var free = new License { IsPro = false };
        var pro = new License { IsPro = true };

        Assert.Equal([50, 60, 70, 80], JpegQualityLevelsProvider.SupportedLevels.Where(new JpegQualityLevelsProvider(free).IsAccessible));
        Assert.Equal([VideoQualityLevel.SD, VideoQualityLevel.HD],
            VideoQualityLevelsProvider.SupportedLevels.Where(new VideoQualityLevelsProvider(free).IsAccessible));
        Assert.All(JpegQualityLevelsProvider.SupportedLevels, x => Assert.True(new JpegQualityLevelsProvider(pro).IsAccessible(x)));
        Assert.All(VideoQualityLevelsProvider.SupportedLevels, x => Assert.True(new VideoQualityLevelsProvider(pro).IsAccessible(x)));
    }

    [Fact]
    public void LicenseInfoVmMapsCatalogueAndStatus()
    {
        var license = new License { IsPro = false };
        // Its constructor takes a WPF Dispatcher, which can't load here; only its Updated event is used.
        var service = (LicenseInfoService)RuntimeHelpers.GetUninitializedObject(typeof(LicenseInfoService));
        var vm = new LicenseInfoVM(service, license);
        var changed = new List<string?>();
        ((INotifyPropertyChanged)vm).PropertyChanged += (_, e) => changed.Add(e.PropertyName);

        // A free user can always buy; yearly billing is preselected.
        Assert.False(vm.IsPro);
        Assert.True(vm.CanBuy);
        Assert.True(vm.IsYearly);
        vm.IsYearly = false;

        // The catalogue arrives through LicenseInfoService.Updated.
        var dto = JsonConvert.DeserializeObject<LicenseInfoDto>(
            """{"plans":[{"id":"pro","upgradeToPlanIds":["team"]},{"id":"team"}]}""")!;
        var updated = (EventHandler<LicenseInfoUpdatedEventArgs>)typeof(LicenseInfoService)
            .GetField(nameof(LicenseInfoService.Updated), BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(service)!;
        updated(service, new LicenseInfoUpdatedEventArgs(dto));

        // Pro on a plan that upgrades can still buy; on the top plan it can't.
        license.Set(isPro: true, planId: "pro");
        Assert.True(vm.IsPro);
        Assert.True(vm.CanBuy);
        license.Set(isPro: true, planId: "team");
        Assert.False(vm.CanBuy);
        Assert.Contains(nameof(LicenseInfoVM.IsPro), changed);
        Assert.Contains(nameof(LicenseInfoVM.CanBuy), changed);

        // The user's billing choice is kept across status and catalogue changes.
        Assert.False(vm.IsYearly);
    }

    private sealed class License : ILicenseStatusProvider
    {
        public bool IsPro { get; set; }
        public string CurrentPlanId { get; private set; } = "";
        public LicenseActivationType LicenseActivationType => IsPro ? LicenseActivationType.Subscription : LicenseActivationType.Free;
        public event EventHandler? IsProChanged;
        public event EventHandler? CurrentPlanIdChanged;
        public event EventHandler? LicenseActivationTypeChanged { add { } remove { } }

        public void Set(bool isPro, string planId)
        {
            IsPro = isPro;
            IsProChanged?.Invoke(this, EventArgs.Empty);
            CurrentPlanId = planId;
            CurrentPlanIdChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
