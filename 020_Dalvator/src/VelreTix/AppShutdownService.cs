/*
 * Stops and disposes the generic host, then ends the WPF application; only the first call does
 * this work.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using AudioVideoCore;
using Common;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace VelreTix
{
	[AnyThread]
	public sealed class AppShutdownService
	{
		private readonly IHost host;
		private readonly ILogger logger;
		private int shuttingDown;

		public AppShutdownService(IHost host, ILogger<AppShutdownService> logger)
		{
			this.host = host;
			this.logger = logger;
		}

		public async Task ShutdownAsync()
		{
			// The first caller swaps 0 to 1 and continues; later calls see 1 and return at once,
			// without waiting for the first to finish.
			if (Interlocked.Exchange(ref shuttingDown, 1) == 1)
				return;

			try
			{
				await host.StopAsync();
			}
			catch (Exception ex)
			{
				logger.LogError(ex, "Failed to stop hosted services");
			}

			try
			{
				host.Dispose();
			}
			catch
			{
				// ignore
			}

			Application.Current?.Dispatcher.InvokeIfRequired(Application.Current.Shutdown);
		}
	}
}
