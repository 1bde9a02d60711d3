/*
 * Downloads license information as JSON at start and then every 24 hours until the host stops.
 * ExecuteAsync waits, calls GetLicenseInfoAsync, and raises Updated through the dispatcher with
 * the deserialized result. A failed fetch is logged and tried again one interval later, while
 * cancellation ends the loop.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Dalvator.BackgroundServices
{
	public class LicenseInfoService : BackgroundService
	{
		private static readonly TimeSpan UpdateInterval = TimeSpan.FromHours(24);

		private readonly IHttpClientFactory httpClientFactory;
		private readonly Dispatcher dispatcher;
		private readonly ILogger logger;

		[UIThread]
		public LicenseInfoService(IHttpClientFactory httpClientFactory, Dispatcher dispatcher, ILogger<LicenseInfoService> logger)
		{
			this.httpClientFactory = httpClientFactory;
			this.dispatcher = dispatcher;
			this.logger = logger;
		}

		public event System.EventHandler<LicenseInfoUpdatedEventArgs> Updated;

		[SuppressMessage("Usage", "VSTHRD110:Observe result of async calls")]
		[AnyThread]
		protected override async Task ExecuteAsync(CancellationToken stoppingToken)
		{
			// The first pass runs at once. After that, the finally block sets a 24-hour wait
			// whether the pass succeeded or failed.
			var delay = TimeSpan.Zero;

			while (!stoppingToken.IsCancellationRequested)
			{
				try
				{
					await Task.Delay(delay, stoppingToken).ConfigureAwait(false);

					var licenseInfo = await GetLicenseInfoAsync(stoppingToken).ConfigureAwait(false);

					logger.LogInformation("Updated license information");

					// Subscribers get Updated through the dispatcher rather than on the background
					// thread that did the fetch.
					dispatcher.InvokeIfRequired(() =>
					{
						Updated?.Invoke(this, new LicenseInfoUpdatedEventArgs(licenseInfo));
					});
				}
				catch (OperationCanceledException)
				{
					// Cancellation during the delay or during the request ends the loop.
					break;
				}
				catch (Exception e)
				{
					logger.LogError(e, "Failed to update license information");
				}
				finally
				{
					delay = UpdateInterval;
				}
			}
		}

		[AnyThread]
		private async Task<LicenseInfoDto> GetLicenseInfoAsync(CancellationToken cancellationToken)
		{
			// The current tick count goes into the rnd query value, so each request URL is
			// different and a cached response is not reused.
			var cacheBreakNumber = DateTime.UtcNow.Ticks.ToString();

			using(var httpClient = httpClientFactory.CreateClient("AppUpdateChecker"))
			using (var request = new HttpRequestMessage(HttpMethod.Get, $"windows/license_info.v2.json?rnd={cacheBreakNumber}"))
			using (var response = await httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false))
			{
				response.EnsureSuccessStatusCode();

				var payload = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

				return JsonConvert.DeserializeObject<LicenseInfoDto>(payload);
			}
		}
	}

	public class LicenseInfoUpdatedEventArgs : System.EventArgs
	{
		public LicenseInfoUpdatedEventArgs(LicenseInfoDto licenseInfo)
		{
			LicenseInfo = licenseInfo;
		}

		public LicenseInfoDto LicenseInfo { get; }
	}
}
