/*
 * Supplies the update window with fixed sample data at design time, without downloading anything.
 * The base constructor gets null for the mediator, HTTP factory and logger. The override loads a
 * local version history file and marks it loaded.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace VelreTix
{
    public class AppUpdateCheckWindowDesignVM : AppUpdateCheckWindowVM
    {
        public AppUpdateCheckWindowDesignVM() : base(
            new AppInfoProvider(new Settings(), null),
            null,
            null,
            null)
        {
            
        }

        /// <inheritdoc/>
        protected override Task DownloadUpdatesAsync(CancellationToken cancellationToken)
        {
            // Set before SetFlowDocument, which filters sections against CurrentVersion; this
            // overwrites the version the base constructor took from the app info provider.
            this.CurrentVersion = "0.0";
            this.SetFlowDocument(XDocument.Load("VelreTix/VersionHistory/version_history.xml"));
            this.State = AppUpdateCheckWindowState.Loaded;
            return Task.CompletedTask;
        }
    }
}
