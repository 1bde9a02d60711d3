/*
 * Builds an AppUpdateCheckWindowVM for design-time use: the view model is created through the
 * service provider, given a fixed version string and a cancelled token source, and handed a task
 * that fills its document from a local XML file and marks it Loaded.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Documents;
using System.Xml.Linq;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using VelreTix.NotificationWindows;
using VelreTix.PluginSystem.CloudGallery;
using VelreTix.Properties;

namespace VelreTix
{
    public sealed class AppUpdateCheckWindowVMDesignFactory : DesignFactory<AppUpdateCheckWindowVM>
    {
        public override AppUpdateCheckWindowVM Create(IServiceProvider sp)
        {
            var vm = ActivatorUtilities.CreateInstance<AppUpdateCheckWindowVM>(sp);

            vm.CurrentVersion = "0.0";

            vm.cts.Cancel();

            vm.downloadUpdatesTask = Task.Run(() =>
            {
                // The relative path resolves against the process's current directory, and a
                // missing or malformed file faults this task instead of making Create throw.
                vm.SetFlowDocument(XDocument.Load("VelreTix/VersionHistory/version_history.xml"));
                vm.State = AppUpdateCheckWindowState.Loaded;
                return Task.CompletedTask;
            });

            return vm;
        }
    }
}
