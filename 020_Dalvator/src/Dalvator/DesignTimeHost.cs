/*
 * A host that only exposes the given service provider. Starting, stopping and disposing do
 * nothing, so the provider is not disposed by this host.
 */
namespace Dalvator;

using Microsoft.Extensions.Hosting;

internal sealed class DesignTimeHost: IHost, IDisposable {
	private readonly IServiceProvider services;

	public DesignTimeHost(IServiceProvider services) {
		this.services = services;
	}

	public IServiceProvider Services => services;

	public Task StartAsync(CancellationToken ct = default) => Task.CompletedTask;
	public Task StopAsync(CancellationToken  ct = default) => Task.CompletedTask;

	public void Dispose() { }
}
