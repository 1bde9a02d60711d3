/*
 * Shuts the app down once: it stops the host's hosted services, disposes the host, then asks the
 * WPF application to shut down on its dispatcher thread. A failure in the first two steps does not
 * stop the later ones.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Common;
using Dalvator.BackgroundServices;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Dalvator;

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
        // Only the first caller gets past here. Concurrent or later calls return at once and do
        // not wait for the first to finish.
        if (Interlocked.Exchange(ref shuttingDown, 1) == 1) return;

        // Stop hosted services
        try
        {
            await host.StopAsync();
        }
        catch (Exception e)
        {
            logger.LogError(e, "Failed to stop hosted services");
        }

        try
        {
            host.Dispose();
        }
        catch
        {
        }

        Application.Current?.Dispatcher.InvokeIfRequired(Application.Current.Shutdown);
    }
}
