/*
 * Re-validates the stored license key on the UI dispatcher and wakes early when the license
 * activation type changes. Each pass decides whether a check is due, sleeps on wakeSignal when a
 * delay is set, and otherwise checks the key. The result of the check then picks the next delay:
 * 24 hours when the key is valid, an indefinite wait when it is invalid, and 3 hours when the
 * check fails.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Extensions.Hosting;
using Nito.AsyncEx;
using Dalvator.Common;

namespace Dalvator.BackgroundServices
{
	public sealed class LicenseKeyChecker : BackgroundService
	{
		private static readonly TimeSpan ValidKeyCheckInterval = TimeSpan.FromHours(24);
		private static readonly TimeSpan InvalidKeyCheckInterval = Timeout.InfiniteTimeSpan;
		private static readonly TimeSpan FailedCheckInterval = TimeSpan.FromHours(3);

		private readonly LicenseManager licenseManager;
		private readonly Settings settings;
		private readonly Dispatcher dispatcher;
		private readonly AsyncAutoResetEvent wakeSignal = new AsyncAutoResetEvent();

		public LicenseKeyChecker(LicenseManager licenseManager, Settings settings, Dispatcher dispatcher)
		{
			this.licenseManager = licenseManager;
			this.settings = settings;
			this.dispatcher = dispatcher;

			// Changes to the activation type set wakeSignal, which ends any pending wait so the
			// rules are evaluated again.
			this.licenseManager.LicenseActivationTypeChanged += LicenseManager_LicenseActivationTypeChanged;
		}

		private void LicenseManager_LicenseActivationTypeChanged(object sender, EventArgs e)
		{
			wakeSignal.Set();
		}

		protected override Task ExecuteAsync(CancellationToken stoppingToken)
		{
			return dispatcher.InvokeIfRequiredAsync(() => ExecuteOnUIAsync(stoppingToken));
		}

		private async Task ExecuteOnUIAsync(CancellationToken stoppingToken)
		{
			var firstRun = true;
			var delay = TimeSpan.Zero;

			while (!stoppingToken.IsCancellationRequested)
			{
				// A check is due under LicenseKey activation. Under Free activation, it is due
				// only on the first pass and only if a key is stored.
				var shouldCheck =
					licenseManager.LicenseActivationType == LicenseActivationType.LicenseKey ||
					(licenseManager.LicenseActivationType == LicenseActivationType.Free && !settings.LicenseKey.IsEmpty && firstRun);

				if (!shouldCheck)
				{
					firstRun = false;
					delay = Timeout.InfiniteTimeSpan;
				}
				else if (settings.LicenseKey.Valid && !firstRun)
				{
					var nextCheckTime = settings.LicenseKey.LastSuccessfulCheckAt + ValidKeyCheckInterval;
					var now = DateTimeOffset.UtcNow;
					if (now + delay < nextCheckTime)
					{
						delay = nextCheckTime - now;
					}
				}

				if (delay != TimeSpan.Zero)
				{
					await wakeSignal.WaitAsync(delay, stoppingToken);
					// After waking, the delay is reset and the pass starts again from the top.
					delay = TimeSpan.Zero;
					continue;
				}

				try
				{
					var isValidKey = await licenseManager.CheckLicenseKey(stoppingToken);

					delay = isValidKey ? ValidKeyCheckInterval : InvalidKeyCheckInterval;

				}
				catch (OperationCanceledException) when (stoppingToken.IsCancellationRequested)
				{
					break;
				}
				catch (OperationCanceledException)
				{
					// A cancellation that did not come from stoppingToken leads to an immediate
					// retry.
					delay = TimeSpan.Zero;
				}
				catch
				{
					// Any other failure waits 3 hours before the next try.
					delay = FailedCheckInterval;
				}
				finally
				{
					firstRun = false;
				}
			}
		}
	}
}
