/*
 * Fetches license plan information as JSON right after start and then every 24 hours, and raises
 * Updated on the dispatcher's thread with the parsed result. A failed attempt is logged and
 * retried after the next interval; cancelling the stopping token ends the loop. The response maps
 * onto LicenseInfoDto, a list of plans, each with features and optional billing.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Common;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace VelreTix.BackgroundServices;

public class LicenseInfoService : BackgroundService
{
    private static readonly TimeSpan UpdateInterval = TimeSpan.FromHours(24);

    private readonly IHttpClientFactory httpClientFactory;
    private readonly System.Windows.Threading.Dispatcher dispatcher;
    private readonly ILogger logger;

    [UIThread]
    public LicenseInfoService(IHttpClientFactory httpClientFactory, System.Windows.Threading.Dispatcher dispatcher, ILogger<LicenseInfoService> logger)
    {
        this.httpClientFactory = httpClientFactory;
        this.dispatcher = dispatcher;
        this.logger = logger;
    }

    public event EventHandler<LicenseInfoUpdatedEventArgs>? Updated;

    [AnyThread]
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // Zero on the first pass so the first fetch happens immediately.
        var delay = TimeSpan.Zero;

        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                // When stopping, the delay throws OperationCanceledException, which exits the loop
                // below.
                await Task.Delay(delay, stoppingToken).ConfigureAwait(false);

                var dto = await GetLicenseInfoAsync(stoppingToken).ConfigureAwait(false);

                logger.LogInformation("Updated license information");

                // Subscribers always run on the dispatcher's thread, whichever thread the loop
                // resumed on.
                dispatcher.InvokeIfRequired(() => Updated?.Invoke(this, new LicenseInfoUpdatedEventArgs(dto)));
            }
            catch (OperationCanceledException)
            {
                // A cancellation during the HTTP request also ends the loop, not just one during
                // the delay.
                break;
            }
            catch (Exception exc)
            {
                logger.LogError(exc, "Failed to update license information");
            }
            finally
            {
                // Runs after success and failure alike, so a failed fetch waits a full 24 hours
                // before retrying.
                delay = UpdateInterval;
            }
        }
    }

    [AnyThread]
    private async Task<LicenseInfoDto> GetLicenseInfoAsync(CancellationToken cancellationToken)
    {
        // Добавляем в запрос случайное число, чтобы обойти кэширование на уровне сервера и агента пользователя
        var rnd = DateTime.UtcNow.Ticks.ToString();

        // Shares the update checker's named client, and with it the client's base address for the
        // relative path.
        using var httpClient = httpClientFactory.CreateClient("AppUpdateChecker");
        using var request = new HttpRequestMessage(HttpMethod.Get, $"windows/license_info.json?rnd={rnd}");
        using var response = await httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();

        var responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        // No property is marked required, so missing fields deserialize as null.
        return JsonConvert.DeserializeObject<LicenseInfoDto>(responseContent)!;
    }
}

public class LicenseInfoDto
{
    [JsonProperty("plans")]
    public System.Collections.Generic.List<LicensePlanDto> Plans { get; set; }
}

public class LicensePlanDto
{
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("features")]
    public System.Collections.Generic.List<LicenseFeatureDescriptionDto> Features { get; set; }

    /// <summary>
    /// Nullable because a plan may come without billing data.
    /// </summary>
    [JsonProperty("billing")]
    public LicenseBillingDto? Billing { get; set; }
}

public class LicenseFeatureDescriptionDto
{
    /// <summary>
    /// The converter receives the numeric value of LicenseFeatureIcon.Unknown as a constructor
    /// argument.
    /// </summary>
    [JsonProperty("icon")]
    [JsonConverter(typeof(SafeStringEnumConverter), (int)LicenseFeatureIcon.Unknown)]
    public LicenseFeatureIcon Icon { get; set; }

    [JsonProperty("text")]
    public string Text { get; set; }
}
