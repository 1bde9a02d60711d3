/*
 * Fetches the current user's profile from api/app/v1/user, picking the retrying or non-retrying
 * named client on each call. The reply holds a Base64 string under user, which is decoded through
 * SkrAes128 and parsed into UserResponseDto.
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
    public class UserApiClient
    {
        private readonly IHttpClientFactory httpClientFactory;

        public UserApiClient(IHttpClientFactory httpClientFactory)
        {
            this.httpClientFactory = httpClientFactory;
        }


        public async Task<UserResponseDto> GetUser(bool withRetry, CancellationToken cancellationToken)
        {
            var httpClientKind = withRetry ? "MainWithRetry" : "MainNoRetry";

            using var httpClient = httpClientFactory.CreateClient(httpClientKind);
            using var response = await httpClient.GetAsync("api/app/v1/user", cancellationToken);

            response.EnsureSuccessStatusCode();

            // 204 passes EnsureSuccessStatusCode, so it is checked afterwards and means there is
            // no user; it is returned as null.
            if (response.StatusCode == HttpStatusCode.NoContent)
            {
                return null;
            }

            var responseContent = await response.Content.ReadAsStringAsync();
            var responseDtoEncrypted = JsonConvert.DeserializeObject<UserEncryptedResponseDto>(responseContent);
            var responseDto = JsonConvert.DeserializeObject<UserResponseDto>(
                new SkrAes128(Convert.FromBase64String(responseDtoEncrypted.User)).Decode());

            return responseDto;
        }


        private class UserEncryptedResponseDto
        {
            /// <summary>
            /// Required, so a reply without user throws during deserialization instead of reaching
            /// the Base64 decode with null.
            /// </summary>
            [JsonProperty("user"), JsonRequired]
            public string User { get; set; }
        }
    }


    public class UserResponseDto
    {
        [JsonProperty("id")]
        public int Id { get; set; }


        [JsonProperty("firstname")]
        public string FirstName { get; set; }


        [JsonProperty("lastname")]
        public string LastName { get; set; }


        [JsonProperty("email")]
        public string Email { get; set; }


        /// <summary>
        /// Required and read through ZeroOneBooleanConverter; a profile without subscription fails
        /// to deserialize.
        /// </summary>
        [JsonProperty("subscription"), JsonRequired, JsonConverter(typeof(ZeroOneBooleanConverter))]
        public bool SubscriptionActive { get; set; }


        [JsonProperty("plan")]
        public string PlanId { get; set; }
    }
}
