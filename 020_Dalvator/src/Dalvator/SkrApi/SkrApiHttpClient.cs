/*
 * Supplies two lazily created, process-wide HttpClient instances. One serves the main API with a
 * base address and an X-Skr-Auth header; the other, for AskAi, has neither. Both are built by
 * CreateHttpClient, which requires AppID, AppName and AppVersion to be set before first use. It
 * applies the optional ProxyAddress app setting and a User-Agent built from those three values.
 */
using System;
using System.Configuration;
using System.Net;
using System.Net.Http;
using Dalvator.Properties;

namespace Dalvator.SkrApi
{
    class SkrApiHttpClient
    {
        /// <summary>
        /// In seconds: 30 * 60 = 1800, so a request may run for up to 30 minutes before timing out.
        /// </summary>
        private const int ConnectionTimeout = 30 * 60;

        private static HttpClient _httpClient;
        private static HttpClient _askAiHttpClient;

        public static string AppID { get; set; }

        public static string AppName { get; set; }

        public static string AppVersion { get; set; }


        public static HttpClient HttpClient
        {
            get
            {
                if (_httpClient == null)
                {
                    _httpClient = CreateHttpClient();
                    _httpClient.BaseAddress = new Uri(ProductUrl.Resolve(ProductResources.BaseUrl_MainApi));

                    // The header carries the upper-cased AppID encoded with SkrAes128 and Base64;
                    // it is added once, when the client is first built.
                    var encryptedAppID = Convert.ToBase64String(new SkrAes128(AppID.ToUpper()).Encode());

                    _httpClient.DefaultRequestHeaders.Add("X-Skr-Auth", encryptedAppID);
                }

                return _httpClient;
            }
        }


        public static HttpClient AskAiHttpClient
        {
            get
            {
                if (_askAiHttpClient == null)
                {
                    _askAiHttpClient = CreateHttpClient();
                }

                return _askAiHttpClient;
            }
        }


        private static HttpClient CreateHttpClient()
        {
            if (string.IsNullOrEmpty(AppID))
            {
                throw new InvalidOperationException("AppID is not set");
            }

            if (string.IsNullOrEmpty(AppName))
            {
                throw new InvalidOperationException("AppName is not set");
            }

            if (string.IsNullOrEmpty(AppVersion))
            {
                throw new InvalidOperationException("AppVersion is not set");
            }

            // When the setting is absent, Proxy stays null and the handler keeps its default proxy
            // behaviour.
            var proxyAddress = ConfigurationManager.AppSettings["ProxyAddress"];
            WebProxy proxy = null;

            if (proxyAddress != null)
            {
                proxy = new WebProxy(proxyAddress);
            }

            var httpClient = new HttpClient(new HttpClientHandler
            {
                Proxy = proxy,
            })
            {
                Timeout = TimeSpan.FromSeconds(ConnectionTimeout),
            };
            // For example AppName "App", AppVersion "2.1" and AppID "ab12" give "App/2.1 (AB12)".
            httpClient.DefaultRequestHeaders.UserAgent.ParseAdd(
                AppName + "/" + AppVersion + " (" + AppID.ToUpper() + ")");

            return httpClient;
        }
    }
}
