/*
 * Starts downloading a version-history XML document over HTTP as soon as the view model is built,
 * then removes each section whose version is not newer than the running version and exposes the
 * remaining markup as a string for the window to render. State becomes Loaded on success or Error
 * on failure, while a cancelled download leaves it untouched. The commands send browser-navigation
 * requests through the mediator. Dispose cancels the pending download and defers disposing the
 * token source until that download task has finished.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Dalvator.Commands;
using MediatR;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Dalvator.Properties;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Xml;
using System.Linq;

namespace Dalvator {
	public partial class AppUpdateCheckWindowVM : LocalizableObservableObject, IDisposable {
		private readonly ILogger logger;
		private readonly Settings settings;
		private readonly IMediator mediator;
		private readonly IHttpClientFactory httpClientFactory;

		/// <summary>
		/// Cancelled by Dispose; it is internal so other types in the assembly, such as the design
		/// factory, can cancel it too.
		/// </summary>
		internal readonly CancellationTokenSource cts = new();
		/// <summary>
		/// Set in the constructor and replaceable from inside the assembly; Dispose chains the
		/// token source's disposal onto whatever task is stored here.
		/// </summary>
		internal Task downloadUpdatesTask;

		private bool isDisposed = false;

		[ObservableProperty] private AppUpdateCheckWindowState state;

		[ObservableProperty] private string errorMessage;

		[ObservableProperty] private string flowDocument;
		[ObservableProperty] private string currentVersion;

		[ObservableProperty] bool updatesAvailable;

		public AppUpdateCheckWindowVM(Settings settings, AppInfoProvider appInfoProvider, IMediator mediator, IHttpClientFactory httpClientFactory, ILogger<AppUpdateCheckWindowVM> logger) {
			this.logger = (ILogger?)logger ?? NullLogger.Instance;
			this.settings = settings;
			this.mediator = mediator;
			this.httpClientFactory = httpClientFactory;

			// Must be set before the download starts, because SetFlowDocument compares every
			// section against CurrentVersion.
			CurrentVersion = appInfoProvider.Version.ToString();

			// Not awaited; any failure inside is turned into the Error state by the method's own
			// handlers.
			downloadUpdatesTask = DownloadUpdatesAsync(cts.Token);
		}

		[RelayCommand]
		private Task DownloadNewVersion() {
			string uniqueParam = DateTime.UtcNow.Ticks.ToString(); //To make browser always download newer version of file
			// The tick count fills the resolved URL's format placeholder.
			string url = string.Format(ProductUrl.Resolve(ProductResources.Url_DownloadNewVersion), uniqueParam);
			return mediator.Send(new OpenUrlInBrowserCommand(url));
		}

		[RelayCommand]
		private Task OpenUrl(Uri url) {
			return mediator.Send(new OpenUrlInBrowserCommand(url));
		}

		async Task DownloadUpdatesAsync(CancellationToken cancellationToken) {
			try {
				string uniqueParam = DateTime.UtcNow.Ticks.ToString(); //To make browser always download newer version of file
				// The request path below is relative, so it only works if this named client has a
				// base address.
				using var httpClient = httpClientFactory.CreateClient("AppUpdateChecker");
				// Only the Dalvator build asks for a per-language file, e.g.
				// "version_history.en.xml"; other builds fetch "version_history.xml".
				string tag = AppInfoProvider.IsDalvator ? $".{settings.Language}" : "";
				// The tick-count query value makes each request URL distinct, so cached copies are
				// not reused.
				using var request = new HttpRequestMessage(HttpMethod.Get, $"windows/version_history{tag}.xml?rnd={uniqueParam}");
				using var response = await httpClient.SendAsync(request, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
				response.EnsureSuccessStatusCode();

				// Malformed XML or an unexpected structure throws here or in SetFlowDocument and
				// lands in the general handler below.
				var versions = XDocument.Load(await response.Content.ReadAsStreamAsync().ConfigureAwait(continueOnCapturedContext: false));
				SetFlowDocument(versions);
				State = AppUpdateCheckWindowState.Loaded;
			} catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested) {
			} catch (Exception ex) {
				logger.LogError(ex, "Error downloading app update list from server");
				ErrorMessage = Resources.Notify_FailedToDownloadDataFromServer;
				State = AppUpdateCheckWindowState.Error;
			}
		}

		/// <summary>
		/// Mutates the given document: with CurrentVersion "1.4" and sections tagged 1.3, 1.4 and
		/// 1.5, the first two are removed and UpdatesAvailable becomes true. A section without a
		/// VersionNumber-tagged element, or with an unparsable version, throws.
		/// </summary>
		internal void SetFlowDocument(XDocument updates) {
			var nameTable = updates.CreateNavigator().NameTable;
			var namespaceManager = new XmlNamespaceManager(nameTable);
			// XPath 1.0 cannot match elements in a default namespace without a prefix, so the XAML
			// presentation namespace is bound to "x".
			namespaceManager.AddNamespace("x", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
			var compareExpression = new VersionStringComparer();
			updates.XPathSelectElements("/x:FlowDocument/x:Section", namespaceManager)
				.Where(x => compareExpression.Compare(x.XPathSelectElement(".//*[@Tag='VersionNumber']").Value, CurrentVersion) <= 0)
				.Remove();
			// Any section still present is newer than the running version.
			UpdatesAvailable = updates.XPathSelectElement("/x:FlowDocument/x:Section", namespaceManager) != null;
			FlowDocument = System.Xml.XPath.Extensions.CreateNavigator(updates).OuterXml;
		}

		class VersionStringComparer {
			/// <summary>
			/// Compares numerically per component, so "1.10" is newer than "1.9", unlike an ordinal
			/// string comparison; Version.Parse throws unless the string has two to four numeric
			/// parts.
			/// </summary>
			public int Compare(string version1, string version2) {
				var versionValue1 = Version.Parse(version1);
				var versionValue2 = Version.Parse(version2);
				return versionValue1.CompareTo(versionValue2);
			}
		}

		/// <summary>
		/// A second call does nothing; disposing the token source only after the download ends
		/// keeps the running task from touching a disposed source.
		/// </summary>
		public virtual void Dispose() {
			if (!isDisposed) {
				isDisposed = true;
				cts.Cancel();
				downloadUpdatesTask.ContinueWith(_ => { cts.Dispose(); });
			}
		}
	}
}
