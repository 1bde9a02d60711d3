/*
 * Activates a license key against the API. The key, computer id and app id are serialized to JSON,
 * passed through SkrAes128's Encode, Base64-encoded and posted as the single form field "payload"
 * on the shared HttpClient. The reply's Payload string goes back through Base64 and SkrAes128's
 * Decode before it is read as SkrApiLicenseData.
 */
using Newtonsoft.Json;
using VelreTix.Forms;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace VelreTix.SkrApi
{
    internal class SkrApiActivateLicense
    {
        private SkrApiLicenseRequestPayload payload;

        public SkrApiActivateLicense(string key, string compId, string appId)
        {
            payload = new SkrApiLicenseRequestPayload()
            {
                Key = key,
                CompId = compId,
                AppId = appId,
            };
        }

        public async Task<SkrApiLicenseData> Request()
        {
            var crypter = new SkrAes128(JsonConvert.SerializeObject(payload));
            var encodedPayload = System.Convert.ToBase64String(crypter.Encode());
            var postData = new FormUrlEncodedContent(new Dictionary<string, string> { { "payload", encodedPayload } });
            var response = await SkrApiHttpClient.HttpClient.PostAsync("api/app/v1/activate-license", postData);
            // A non-success status throws HttpRequestException here, so no reply body is decoded
            // for a rejected call.
            response.EnsureSuccessStatusCode();
            var key = JsonConvert.DeserializeObject<SkrApiLicenseResponsePayload>(await response.Content.ReadAsStringAsync());
            var licenseJson = new SkrAes128(Convert.FromBase64String(key.Payload)).Decode();
            return JsonConvert.DeserializeObject<SkrApiLicenseData>(licenseJson);
        }
    }
}
