/*
 * Fetches the cloud storage quota for this app. GetQuota posts a JSON body {"appId": ...} taken
 * from AppInfoProvider to api/app/v1/quota through the MainWithRetry named client, and maps the
 * plain JSON reply onto QuotaDto.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Dalvator.SkrApi
{
    public class QuotaApiClient
    {
        private readonly IHttpClientFactory httpClientFactory;
        private readonly AppInfoProvider appInfoProvider;


        public QuotaApiClient(IHttpClientFactory httpClientFactory, AppInfoProvider appInfoProvider)
        {
            this.httpClientFactory = httpClientFactory;
            this.appInfoProvider = appInfoProvider;
        }


        public async Task<QuotaDto> GetQuota(CancellationToken cancellationToken)
        {
            using var httpClient = httpClientFactory.CreateClient("MainWithRetry");
            var requestContent = JsonConvert.SerializeObject(new { appId = appInfoProvider.AppId });
            using var content = new StringContent(requestContent, Encoding.UTF8, "application/json");
            using var response = await httpClient.PostAsync("api/app/v1/quota", content, cancellationToken);

            // A non-success status throws HttpRequestException before the body is parsed; unlike
            // the license and user calls, this reply is not passed through SkrAes128.
            response.EnsureSuccessStatusCode();
            
            return JsonConvert.DeserializeObject<QuotaDto>(
                await response.Content.ReadAsStringAsync());
        }
    }


    public class QuotaDto
    {
        /// <summary>
        /// None of these fields is marked required, so a missing figure stays 0 and a missing plan
        /// stays null.
        /// </summary>
        [JsonProperty("used")]
        public long CloudStorageUsed { get; set; }


        [JsonProperty("limit")]
        public long CloudStorageTotal { get; set; }


        [JsonProperty("plan")]
        public string PlanId { get; set; }
    }
}
