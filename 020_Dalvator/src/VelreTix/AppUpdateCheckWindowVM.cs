/*
 * Backs the update-check window. The constructor immediately starts DownloadUpdatesAsync, which
 * fetches a version-history XML through a named HttpClient. SetFlowDocument then strips every
 * section whose version is not newer than CurrentVersion and publishes the remaining XML together
 * with UpdatesAvailable. State becomes Loaded on success or Error with a message on failure, while
 * a cancelled download leaves it untouched. Dispose cancels the shared token source and disposes
 * it only after the download task ends; the relay commands send browser-opening requests through
 * the mediator.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MediatR;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using VelreTix.Commands;
using VelreTix.Properties;

namespace VelreTix
{
    public partial class AppUpdateCheckWindowVM : ObservableObject, IDisposable
    {
        /// <summary>
        /// Orders dotted version strings numerically through System.Version, so "1.10" sorts after
        /// "1.9"; Version.Parse throws on text like "abc" or on a lone number such as "1".
        /// </summary>
        private sealed class VersionStringComparer
        {
            public int Compare(string version1, string version2)
            {
                var parsedVersion1 = Version.Parse(version1);
                var parsedVersion2 = Version.Parse(version2);

                return parsedVersion1.CompareTo(parsedVersion2);
            }
        }

        private readonly ILogger logger;
        private readonly IMediator mediator;
        private readonly IHttpClientFactory httpClientFactory;

        internal readonly CancellationTokenSource cts = new();
        internal Task downloadUpdatesTask;
        private bool isDisposed;

        [ObservableProperty]
        private AppUpdateCheckWindowState state;

        [ObservableProperty]
        private string errorMessage;

        [ObservableProperty]
        private string flowDocument;

        [ObservableProperty]
        private string currentVersion;

        [ObservableProperty]
        private bool updatesAvailable;
        
        public AppUpdateCheckWindowVM(
            AppInfoProvider appInfoProvider,
            IMediator mediator,
            IHttpClientFactory httpClientFactory,
            ILogger<AppUpdateCheckWindowVM> logger)
        {
            // Falls back to a no-op logger so the error path can still log when null is passed, as
            // the design-time subclass does.
            this.logger = (ILogger?)logger ?? NullLogger.Instance;
            this.mediator = mediator;
            this.httpClientFactory = httpClientFactory;
            // Must be set before the download starts, because SetFlowDocument compares each
            // section's version against it.
            this.CurrentVersion = appInfoProvider.Version.ToString();

            // Virtual call from the constructor, so a subclass override runs before the subclass
            // constructor body. The task is kept so Dispose can delay disposing the token source
            // until it finishes.
            this.downloadUpdatesTask = this.DownloadUpdatesAsync(cts.Token);
        }

        [RelayCommand]
        private Task DownloadNewVersion()
        {
            // Tick count appended as a query value so that each request URL differs from the last.
            var rnd = DateTime.UtcNow.Ticks.ToString();
            return this.mediator.Send(new OpenUrlInBrowserCommand(@$"https://downloads.example/SolvivioSetup.exe?rnd={rnd}"));
        }

        [RelayCommand]
        private Task OpenUrl(Uri url)
        {
            return this.mediator.Send(new OpenUrlInBrowserCommand(url));
        }
        
        protected virtual async Task DownloadUpdatesAsync(
            CancellationToken cancellationToken)
        {
            // A cancellation caused by this token, which Dispose triggers, is swallowed without
            // changing State or ErrorMessage. Any other exception is logged and reported as Error,
            // including HTTP, XML parsing and version-filtering failures.
            try
            {
                var rnd = DateTime.UtcNow.Ticks.ToString();
                using var httpClient = this.httpClientFactory.CreateClient(
                    "AppUpdateChecker");
                // Relative URI, so it is resolved against the base address configured for the
                // "AppUpdateChecker" client; the rnd value makes every request URL unique.
                using var request = new HttpRequestMessage(HttpMethod.Get, $"windows/version_history.xml?rnd={rnd}");
                using var response = await httpClient.SendAsync(request, cancellationToken)
                    .ConfigureAwait(false);

                // A non-success status throws HttpRequestException here, which the general catch
                // turns into the Error state.
                response.EnsureSuccessStatusCode();
                var updates = XDocument.Load(
                    await response.Content.ReadAsStreamAsync().ConfigureAwait(false));

                this.SetFlowDocument(updates);
                this.State = AppUpdateCheckWindowState.Loaded;
            }
            catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
            {
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Error downloading app update list from server");
                this.ErrorMessage = Resources.Notify_FailedToDownloadDataFromServer;
                this.State = AppUpdateCheckWindowState.Error;
            }
        }

        internal void SetFlowDocument(XDocument updates)
        {
            // XPath needs a prefix bound to the WPF presentation namespace, because the
            // FlowDocument elements live in that default namespace; "x" is only a local alias.
            var namespaceMgr = new XmlNamespaceManager(
                updates.CreateNavigator().NameTable);
            namespaceMgr.AddNamespace(
                "x",
                "http://schemas.microsoft.com/winfx/2006/xaml/presentation");

            // Selects top-level sections whose element tagged VersionNumber is less than or equal
            // to CurrentVersion. For example, with CurrentVersion "2.1", sections "2.0" and "2.1"
            // are selected and "2.2" is kept.
            var sectionsToRemove = updates.XPathSelectElements(
                    "/x:FlowDocument/x:Section", namespaceMgr)
                .Where(
                    x => new VersionStringComparer().Compare(
                             x.XPathSelectElement(
                                     ".//*[@Tag='VersionNumber']")
                                 .Value,
                             this.CurrentVersion)
                         <= 0);

            // The query is lazy, and the LINQ to XML Remove extension copies the matches into a
            // list before removing them, so removing does not disturb the enumeration.
            sectionsToRemove.Remove();

            // True only if at least one newer section survived the filter.
            this.UpdatesAvailable = updates.XPathSelectElement(
                                        "/x:FlowDocument/x:Section", namespaceMgr)
                                    != null;

            // The filtered document is published as an XML string rather than as an XDocument.
            this.FlowDocument = updates.CreateNavigator().OuterXml;
        }

        public virtual void Dispose()
        {
            // The flag turns repeated Dispose calls into no-ops.
            if (!this.isDisposed)
            {
                this.isDisposed = true;
                this.cts.Cancel();
                // The token source is disposed only once the download task has completed, so the
                // running download never sees a disposed token.
                this.downloadUpdatesTask.ContinueWith(_ => this.cts.Dispose());
            }
        }
    }
}
