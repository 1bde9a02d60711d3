/*
 * Calls the license endpoints of the main API to activate, check and deactivate a key for a given
 * comp_id and app_id. Every request body is built by CreateRequestContent. It serializes the three
 * values to JSON, encodes them with SkrAes128 and Base64, and sends the result as a single form
 * field named payload. Activation and check replies come back as JSON holding a Base64 payload,
 * which GetResponseDto reverses through SkrAes128.Decode into a LicenseKeyResponseDto. Activation
 * and deactivation use the MainNoRetry named client, while the check uses MainWithRetry and
 * honours a cancellation token.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dalvator.SkrApi
{
    public class LicenseKeyApiClient
    {
        private readonly IHttpClientFactory httpClientFactory;

        public LicenseKeyApiClient(IHttpClientFactory httpClientFactory)
        {
            this.httpClientFactory = httpClientFactory;
        }


        public async Task<LicenseKeyResponseDto> ActivateLicenseKey(string key, string compId, string appId)
        {
            using var httpClient = httpClientFactory.CreateClient("MainNoRetry");
            using var requestContent = CreateRequestContent(key, compId, appId);

            HttpResponseMessage response;

            // Only a failure to send or receive becomes NetworkException; HTTP error statuses are
            // handled in the next block.
            try
            {
                response = await httpClient.PostAsync("api/app/v1/activate-license", requestContent);
            }
            catch (Exception ex)
            {
                throw new NetworkException(ex);
            }

            using (response)
            {
                // A non-success status, a body that is not the expected JSON, bad Base64 or a
                // failed decode all surface as ServerResponseException, so callers can tell
                // server-side problems from connection problems.
                try
                {
                    response.EnsureSuccessStatusCode();

                    return await GetResponseDto(response);
                }
                catch (Exception ex)
                {
                    throw new ServerResponseException(ex);
                }
            }
        }


        public async Task<LicenseKeyResponseDto> CheckLicenseKey(
            string key, string compId, string appId, CancellationToken cancellationToken)
        {
            using var httpClient = httpClientFactory.CreateClient("MainWithRetry");
            using var requestContent = CreateRequestContent(key, compId, appId);
            using var response = await httpClient.PostAsync(
                "api/app/v1/check-license", requestContent, cancellationToken);

            // A 400 answer yields null instead of an exception; any other non-success code still
            // throws HttpRequestException from EnsureSuccessStatusCode.
            if (response.StatusCode == HttpStatusCode.BadRequest)
            {
                return null;
            }

            response.EnsureSuccessStatusCode();

            return await GetResponseDto(response);
        }


        public async Task DeactivateLicenseKey(string key, string compId, string appId)
        {
            using var httpClient = httpClientFactory.CreateClient("MainNoRetry");
            using var requestContent = CreateRequestContent(key, compId, appId);
            using var response = await httpClient.PostAsync(
                "api/app/v1/deactivate-license", requestContent);

            // The response body is never read; success is judged only by the status code.
            response.EnsureSuccessStatusCode();
        }


        private static HttpContent CreateRequestContent(string key, string compId, string appId)
        {
            var requestDto = new LicenseKeyRequestDto
            {
                Key = key,
                CompId = compId,
                AppId = appId,
            };
            // Example: key "K", comp "C" and app "A" give {"key":"K","comp_id":"C","app_id":"A"},
            // which is encoded and Base64'd; form URL encoding then escapes Base64 characters such
            // as + and /.
            var requestDtoEncrypted = Convert.ToBase64String(new SkrAes128(
                JsonConvert.SerializeObject(requestDto)).Encode());
            var requestDict = new System.Collections.Generic.Dictionary<string, string>
            {
                {"payload", requestDtoEncrypted},
            };

            return new FormUrlEncodedContent(requestDict);
        }


        private static async Task<LicenseKeyResponseDto> GetResponseDto(HttpResponseMessage response)
        {
            var responseContent = await response.Content.ReadAsStringAsync();
            // LicenseKeyEncryptedResponseDto marks payload as required, so a reply without it
            // fails here rather than passing null on to the Base64 decode.
            var responseDtoEncrypted = JsonConvert.DeserializeObject<LicenseKeyEncryptedResponseDto>(responseContent);
            var responseDto = JsonConvert.DeserializeObject<LicenseKeyResponseDto>(
                new SkrAes128(Convert.FromBase64String(responseDtoEncrypted.Payload)).Decode());

            return responseDto;
        }


        private class LicenseKeyRequestDto
        {
            [JsonProperty("key")]
            public string Key { get; set; }


            [JsonProperty("comp_id")]
            public string CompId { get; set; }


            [JsonProperty("app_id")]
            public string AppId { get; set; }
        }


        private class LicenseKeyEncryptedResponseDto
        {
            [JsonProperty("payload"), JsonRequired]
            public string Payload { get; set; }
        }
    }


    public class LicenseKeyResponseDto
    {
        /// <summary>
        /// Required, so a decoded reply without code throws during deserialization.
        /// </summary>
        [JsonProperty("code"), JsonRequired]
        public LicenseKeyStatusCode Code { get; set; }


        [JsonProperty("plan")]
        public string PlanId { get; set; }


        /// <summary>
        /// end_date is read as Unix seconds; for example 86400 becomes 1970-01-02 00:00 UTC.
        /// </summary>
        [JsonProperty("end_date"), JsonConverter(typeof(UnixDateTimeConverter))]
        public DateTimeOffset EndDate { get; set; }
    }


}
