/*
 * Registers five named HttpClient configurations with IHttpClientFactory. Each one combines a
 * client setup delegate, a handler with gzip/deflate decompression and an optional proxy from the
 * config file, and a Polly policy that either only times out or also retries with exponential
 * backoff. Every client gets the User-Agent from ConfigureHttpClient and has HttpClient's own
 * timeout disabled. The main and diagnostics clients also send an X-Skr-Auth header; the file
 * chunk and update clients do not. Client setup resolves AppInfoProvider, so it must be registered
 * in the container.
 */
using System;
using System.Configuration;
using System.Net;
using System.Net.Http;
using System.Threading;
using Microsoft.Extensions.DependencyInjection;
using Dalvator.Common;
using Dalvator.Properties;
using Microsoft.Extensions.Logging;
using Polly;
using Polly.Extensions.Http;
using Polly.Timeout;
using PollyHttpClientBuilderExtensions = Microsoft.Extensions.DependencyInjection.PollyHttpClientBuilderExtensions;

namespace Dalvator
{
    public static class HttpClientConfig
    {
        /// <summary>
        /// Each constant equals its own identifier through nameof, so a client's registered name
        /// always matches the constant used to request it.
        /// </summary>
        public static class Names
        {
            public const string MainNoRetry = nameof(MainNoRetry);
            public const string MainWithRetry = nameof(MainWithRetry);
            public const string FileChunkUploader = nameof(FileChunkUploader);
            public const string AppUpdateChecker = nameof(AppUpdateChecker);
            public const string DiagnosticDataSender = nameof(DiagnosticDataSender);
        }

        public static IServiceCollection AddHttpClients(this IServiceCollection services)
        {
            // Sets the process-wide default connection limit that ServicePointManager gives new
            // service points; this is global state, not limited to these clients.
            ServicePointManager.DefaultConnectionLimit = 20;

            // The nesting reads inside out: AddHttpClient registers the name and setup delegate,
            // ConfigurePrimaryHttpMessageHandler supplies the innermost handler, and
            // AddPolicyHandler puts the policy in front of it. This client makes one attempt and
            // abandons it after 30 seconds.
            PollyHttpClientBuilderExtensions.AddPolicyHandler(
                HttpClientBuilderExtensions.ConfigurePrimaryHttpMessageHandler(
                    HttpClientFactoryServiceCollectionExtensions.AddHttpClient(
                        services,
                        name: Names.MainNoRetry,
                        configureClient: (sp, client) => {
                            ConfigureHttpClient(sp, client);
                            client.BaseAddress = new Uri(ProductUrl.Resolve(ProductResources.BaseUrl_MainApi));
                            // The header value is the Base64 of SkrAes128's Encode output for the
                            // upper-cased AppId, rebuilt whenever the factory configures a client.
                            var authHeader = Convert.ToBase64String(new SkrAes128(sp.GetRequiredService<AppInfoProvider>().AppId.ToUpperInvariant()).Encode());
                            client.DefaultRequestHeaders.Add("X-Skr-Auth", authHeader);
                        }),
                    CreateHttpClientHandler
                ),
                CreateNoRetryPolicy(TimeSpan.FromSeconds(30))
            );

            // Same setup as MainNoRetry, but the selector builds a retry policy for each request,
            // with a 30-second limit per attempt.
            PollyHttpClientBuilderExtensions.AddPolicyHandler(
                HttpClientBuilderExtensions.ConfigurePrimaryHttpMessageHandler(
                    HttpClientFactoryServiceCollectionExtensions.AddHttpClient(
                        services,
                        name: Names.MainWithRetry,
                        configureClient: (sp, client) => {
                            ConfigureHttpClient(sp, client);
                            client.BaseAddress = new Uri(ProductUrl.Resolve(ProductResources.BaseUrl_MainApi));
                            var authHeader = Convert.ToBase64String(new SkrAes128(sp.GetRequiredService<AppInfoProvider>().AppId.ToUpperInvariant()).Encode());
                            client.DefaultRequestHeaders.Add("X-Skr-Auth", authHeader);
                        }),
                    CreateHttpClientHandler
                ),
                (sp, request) => CreateRetryPolicy(
                    serviceProvider: sp,
                    request: request,
                    timeout: TimeSpan.FromSeconds(30)
                )
            );

            // Same base address but no X-Skr-Auth header; attempts have no time limit, so a slow
            // chunk upload is never cut off by the policy, while failures and 429 responses are
            // still retried.
            PollyHttpClientBuilderExtensions.AddPolicyHandler(
                HttpClientBuilderExtensions.ConfigurePrimaryHttpMessageHandler(
                    HttpClientFactoryServiceCollectionExtensions.AddHttpClient(
                        services,
                        name: Names.FileChunkUploader,
                        configureClient: (sp, client) => {
                            ConfigureHttpClient(sp, client);
                            client.BaseAddress = new Uri(ProductUrl.Resolve(ProductResources.BaseUrl_MainApi));
                        }),
                    CreateHttpClientHandler
                ),
                (sp, request) => CreateRetryPolicy(
                    serviceProvider: sp,
                    request: request,
                    timeout: Timeout.InfiniteTimeSpan
                )
            );

            // Uses the CDN base address with no auth header, retries, and a 30-second limit per
            // attempt.
            PollyHttpClientBuilderExtensions.AddPolicyHandler(
                HttpClientBuilderExtensions.ConfigurePrimaryHttpMessageHandler(
                    HttpClientFactoryServiceCollectionExtensions.AddHttpClient(
                        services,
                        name: Names.AppUpdateChecker,
                        configureClient: (sp, client) =>
                        {
                            ConfigureHttpClient(sp, client);
                            client.BaseAddress = new Uri(ProductUrl.Resolve(ProductResources.BaseUrl_Cdn));
                        }
                    ),
                    CreateHttpClientHandler
                ),
                (sp, request) => CreateRetryPolicy(
                    serviceProvider: sp,
                    request: request,
                    timeout: TimeSpan.FromSeconds(30)
                )
            );

            // Sends to the stats API with the auth header; there are no retries, but the single
            // attempt may take up to 2 minutes.
            PollyHttpClientBuilderExtensions.AddPolicyHandler(
                HttpClientBuilderExtensions.ConfigurePrimaryHttpMessageHandler(
                    HttpClientFactoryServiceCollectionExtensions.AddHttpClient(
                        services,
                        name: Names.DiagnosticDataSender,
                        configureClient: (sp, client) => {
                            ConfigureHttpClient(sp, client);
                            client.BaseAddress = new Uri(ProductUrl.Resolve(ProductResources.BaseUrl_StatsApi));
                            var authHeader = Convert.ToBase64String(new SkrAes128(sp.GetRequiredService<AppInfoProvider>().AppId.ToUpperInvariant()).Encode());
                            client.DefaultRequestHeaders.Add("X-Skr-Auth", authHeader);
                        }),
                    CreateHttpClientHandler
                ),
                CreateNoRetryPolicy(TimeSpan.FromMinutes(2))
            );

            return services;
        }

        private static void ConfigureHttpClient(IServiceProvider serviceProvider, HttpClient httpClient)
        {
            httpClient.Timeout = Timeout.InfiniteTimeSpan; // we'll use one of the configured policies instead

            var appInvariantName = ProductResources.AppInvariantName;
            var appVersion = serviceProvider.GetRequiredService<AppInfoProvider>().Version.ToString();
            var appId = serviceProvider.GetRequiredService<AppInfoProvider>().AppId;
            // Produces a value such as Name/1.2.3 (appId), where an informational version of
            // "1.2.3-beta" has already been cut to 1.2.3 by AppInfoProvider.
            httpClient.DefaultRequestHeaders.UserAgent.ParseAdd($"{appInvariantName}/{appVersion} ({appId})");
        }

        /// <summary>
        /// The factory calls this whenever it builds a new handler chain, so GetProxy runs again
        /// each time.
        /// </summary>
        private static HttpClientHandler CreateHttpClientHandler() => new HttpClientHandler {
            Proxy = GetProxy(),
            AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate,
        };

        private static WebProxy? GetProxy()
        {
            // A missing, empty or whitespace value returns null and leaves the handler's default
            // proxy behaviour in place; a non-empty value must parse as a URI, or the WebProxy
            // constructor throws.
            var proxyAddress = ConfigurationManager.AppSettings["ProxyAddress"];
            if (!string.IsNullOrWhiteSpace(proxyAddress))
            {
                return new WebProxy(proxyAddress);
            }

            return null;
        }

        /// <summary>
        /// The retry policy wraps the timeout policy, so the limit applies to each attempt
        /// separately, and an attempt that times out raises TimeoutRejectedException, which is then
        /// retried. Retried outcomes are HttpRequestException, 5xx and 408 responses from
        /// HandleTransientHttpError, plus timeouts and 429.
        /// </summary>
        private static IAsyncPolicy<HttpResponseMessage> CreateRetryPolicy(IServiceProvider serviceProvider, HttpRequestMessage request, TimeSpan timeout)
        {
            var logger = serviceProvider.GetRequiredService<ILoggerFactory>().CreateLogger("HttpRetry");

            var timeoutPolicy = Policy.TimeoutAsync<HttpResponseMessage>(
                timeout: timeout,
                timeoutStrategy: TimeoutStrategy.Optimistic
            );

            return HttpPolicyExtensions.HandleTransientHttpError()
                .Or<TimeoutRejectedException>()
                .OrResult(r => r.StatusCode == (HttpStatusCode)429) // rate limited
                .WaitAndRetryAsync(
                    retryCount: 5,
                    sleepDurationProvider: retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)),
                    onRetry: (outcome, delay, retryAttempt, context) => {
                        // Only scheme, host, port and path are logged, which keeps query strings
                        // out of the warning.
                        var requestUri = request.RequestUri?.GetComponents(UriComponents.Scheme | UriComponents.Host | UriComponents.Port | UriComponents.Path, UriFormat.Unescaped) ?? "<null>";
                        // The exception text is preferred, then status plus reason, e.g. "503
                        // Service Unavailable", and "unknown" if neither exists.
                        var reason = outcome.Exception != null
                            ? outcome.Exception.AggregateMessages()
                            : outcome.Result != null
                                ? $"{(int)outcome.Result.StatusCode} {outcome.Result.ReasonPhrase}"
                                : "unknown";

                        logger.LogWarning("HTTP error (delaying for {Delay}s, then making retry {RetryAttempt}): {Method} \"{Uri}\" --> {Reason}", delay.TotalSeconds, retryAttempt, request.Method, requestUri, reason);
                    }
                )
                .WrapAsync(timeoutPolicy);
        }

        /// <summary>
        /// A single optimistic timeout with no retry, so a timed-out call reaches the caller as
        /// TimeoutRejectedException.
        /// </summary>
        private static IAsyncPolicy<HttpResponseMessage> CreateNoRetryPolicy(TimeSpan timeout)
        {
            var timeoutPolicy = Policy.TimeoutAsync<HttpResponseMessage>(
                timeout: timeout,
                timeoutStrategy: TimeoutStrategy.Optimistic
            );
            return timeoutPolicy;
        }
    }
}
