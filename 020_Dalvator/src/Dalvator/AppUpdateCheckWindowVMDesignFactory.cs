/*
 * Builds a design-time view model whose network download is cancelled at once, then loads a local
 * version-history file chosen by build and marks the state Loaded.
 */
using System;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.Extensions.DependencyInjection;

namespace Dalvator {
	public sealed class AppUpdateCheckWindowVMDesignFactory : DesignFactory<AppUpdateCheckWindowVM> {
		public override AppUpdateCheckWindowVM Create(IServiceProvider sp) {
			var vm = ActivatorUtilities.CreateInstance<AppUpdateCheckWindowVM>(sp);
			// A version of 0.0 lets almost every section survive the filter.
			vm.CurrentVersion = "0.0";
			// The constructor has already started the download; cancelling now makes it end
			// silently.
			vm.cts.Cancel(); // To prevent actual HTTP-request
			vm.downloadUpdatesTask = Task.Run(() => {
				string path = AppInfoProvider.IsDalvator ? @"Dalvator/VersionHistory/Dalvator/version_history.en.xml" : @"Dalvator/VersionHistory/Skrinshoter/version_history.xml";
				vm.SetFlowDocument(XDocument.Load(path));
				vm.State = AppUpdateCheckWindowState.Loaded;
				return Task.CompletedTask;
			});

			return vm;
		}
	}
}
