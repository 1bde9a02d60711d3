/*
 * Provides two named HttpClient instances taken from the injected factory, plus static helpers for
 * configuring them. One helper sets no client-side timeout and a User-Agent built from the
 * assembly name, the product version and the settings' AppId. Another reads an optional proxy
 * address from the app config. GetRetryPolicy builds a Polly policy for one request that retries
 * transient HTTP failures with exponential backoff and logs each retry with that request's method
 * and address.
 */
using System;
using System.Configuration;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Extensions.Logging;
using Polly;
using Polly.Extensions.Http;

namespace VelreTix;

public class HttpClients
{
    /// <summary>
    /// Each constant holds its own identifier as text, and the constructor asks the factory for
    /// clients under these same names.
    /// </summary>
    public const string FileChunkUploaderHttpClientName = nameof(FileChunkUploaderHttpClientName);
    public const string AppUpdateCheckerHttpClientName = nameof(AppUpdateCheckerHttpClientName);

    private readonly ILogger logger;

    public HttpClient FileChunkUploaderHttpClient { get; }
    public HttpClient AppUpdateCheckerHttpClient { get; }

    public HttpClients(IHttpClientFactory httpClientFactory, ILogger<HttpClients> logger)
    {
        FileChunkUploaderHttpClient = httpClientFactory.CreateClient(FileChunkUploaderHttpClientName);
        AppUpdateCheckerHttpClient = httpClientFactory.CreateClient(AppUpdateCheckerHttpClientName);
        this.logger = logger;
    }

    public static void ConfigureHttpClient(HttpClient client, Settings settings)
    {
        // With an infinite timeout, a request runs until it completes or its cancellation token
        // fires.
        client.Timeout = Timeout.InfiniteTimeSpan;

        var appName = Assembly.GetExecutingAssembly().GetName().Name;
        var appVersion = Application.ProductVersion;
        var deviceId = settings.AppId;
        client.DefaultRequestHeaders.UserAgent.ParseAdd($"{appName}/{appVersion} ({deviceId})");
    }

    public static WebProxy GetProxy()
    {
        var proxyAddress = ConfigurationManager.AppSettings["ProxyAddress"];
        // Null means no ProxyAddress key is present in appSettings.
        if (proxyAddress != null)
        {
            return new WebProxy(proxyAddress);
        }

        return null;
    }

    public IAsyncPolicy<HttpResponseMessage> GetRetryPolicy(HttpRequestMessage request)
    {
        // HandleTransientHttpError covers HttpRequestException, 5xx and 408 responses. The delays
        // are 2^attempt seconds (2, 4, 8, 16 and 32), so up to 62 seconds pass over five retries
        // before the last outcome is returned.
        return HttpPolicyExtensions.HandleTransientHttpError()
            .WaitAndRetryAsync(
                retryCount: 5,
                sleepDurationProvider: retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)),
                onRetry: (outcome, timespan, retryAttempt, _) =>
                {
                    logger.LogWarning(
                        "HTTP error (delaying for {Delay}s, then making retry {RetryAttempt}): " +
                        "{Method} " +
                        "\"{Uri}\" --> " +
                        "{ExceptionMessages}",
                        timespan.TotalSeconds,
                        retryAttempt,
                        request.Method,
                        request.RequestUri!.GetComponents(UriComponents.Scheme | UriComponents.Host | UriComponents.Port | UriComponents.Path, UriFormat.Unescaped),
                        Common.ExceptionHelpers.AggregateMessages(outcome.Exception));
                });
    }
}
