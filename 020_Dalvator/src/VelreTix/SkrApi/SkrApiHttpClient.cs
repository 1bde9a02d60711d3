/*
 * Builds three lazily created, process-wide HttpClient instances that share one setup: proxy and
 * timeout from the app settings, a User-Agent made from AppName, AppVersion and the uppercased
 * AppID, and an X-Skr-Auth header holding the Base64 of SkrAes128's Encode of that uppercased id.
 * AppID, AppName and AppVersion must all be set before the first access of each property. Once a
 * client exists it is returned as is, so later changes to these values no longer reach its
 * headers. The clients differ only in base address: the main one reads BaseUrl, the stats one uses
 * a fixed host, and the AskAi one has none.
 */
using System;
using System.Configuration;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.WebSockets;

namespace VelreTix.SkrApi
{
    internal class SkrApiHttpClient
    {
        /// <summary>
        /// Null until the first getter call; each field then keeps its client for the life of the
        /// process.
        /// </summary>
        private static HttpClient _httpClient;
        private static HttpClient _statsHttpClient;
        private static HttpClient _askAiHttpClient;

        public static string? AppID { get; set; }
        public static string? AppName { get; set; }
        public static string? AppVersion { get; set; }

        public static HttpClient HttpClient
        {
            get
            {
                if (_httpClient == null)
                {

                    // A null or empty value for any of the three throws ArgumentNullException and
                    // leaves the field null, so the next access checks again.
                    if (string.IsNullOrEmpty(AppID))
                    {
                        throw new ArgumentNullException("AppID is not set");
                    }

                    if (string.IsNullOrEmpty(AppName))
                    {
                        throw new ArgumentNullException("AppID is not set");
                    }

                    if (string.IsNullOrEmpty(AppVersion))
                    {
                        throw new ArgumentNullException("AppID is not set");
                    }

                    // When ProxyAddress is absent from the config, no explicit WebProxy is given
                    // to the handler.
                    string proxyAddress = ConfigurationManager.AppSettings["ProxyAddress"];
                    WebProxy proxy = null;

                    if (proxyAddress != null)
                    {
                        proxy = new WebProxy(proxyAddress);
                    }

                    HttpClientHandler handler = new() { Proxy = proxy };

                    // Relative request paths such as "api/app/v1/activate-license" are resolved
                    // against this configured BaseUrl.
                    string apiServer = ConfigurationManager.AppSettings["BaseUrl"];

                    // The ConnectionTimeout setting is taken as whole seconds, so "30" gives each
                    // request a 30-second limit.
                    _httpClient = new HttpClient(handler)
                    {
                        BaseAddress = new Uri(apiServer),
                        Timeout = TimeSpan.FromSeconds(Convert.ToInt32(ConfigurationManager.AppSettings["ConnectionTimeout"]))
                    };
                    // With AppName "Editor", AppVersion "2.1" and AppID "ab12", the header becomes
                    // "Editor/2.1 (AB12)".
                    _httpClient.DefaultRequestHeaders.UserAgent.ParseAdd($"{AppName}/{AppVersion} ({AppID.ToUpper()})");

                    // The id is uppercased here too, so the auth header and the User-Agent carry
                    // the same form of the id.
                    var key = Convert.ToBase64String(new SkrAes128(AppID.ToUpper()).Encode());
                    _httpClient.DefaultRequestHeaders.Add("X-Skr-Auth", key);
                }

                return _httpClient;
            }
        }

        public static HttpClient StatsHttpClient
        {
            get
            {
                if (_statsHttpClient == null)
                {

                    if (string.IsNullOrEmpty(AppID))
                    {
                        throw new ArgumentNullException("AppID is not set");
                    }

                    if (string.IsNullOrEmpty(AppName))
                    {
                        throw new ArgumentNullException("AppID is not set");
                    }

                    if (string.IsNullOrEmpty(AppVersion))
                    {
                        throw new ArgumentNullException("AppID is not set");
                    }

                    string proxyAddress = ConfigurationManager.AppSettings["ProxyAddress"];
                    WebProxy proxy = null;

                    if (proxyAddress != null)
                    {
                        proxy = new WebProxy(proxyAddress);
                    }

                    HttpClientHandler handler = new() { Proxy = proxy };

                    // Unlike HttpClient, the stats client ignores BaseUrl and always targets this
                    // fixed host; everything else is built the same way.
                    string apiServer = "https://stats.product.example";

                    _statsHttpClient = new HttpClient(handler)
                    {
                        BaseAddress = new Uri(apiServer),
                        Timeout = TimeSpan.FromSeconds(Convert.ToInt32(ConfigurationManager.AppSettings["ConnectionTimeout"]))
                    };
                    _statsHttpClient.DefaultRequestHeaders.UserAgent.ParseAdd($"{AppName}/{AppVersion} ({AppID.ToUpper()})");

                    var key = Convert.ToBase64String(new SkrAes128(AppID.ToUpper()).Encode());
                    _statsHttpClient.DefaultRequestHeaders.Add("X-Skr-Auth", key);
                }

                return _statsHttpClient;
            }
        }

        public static HttpClient AskAiHttpClient
        {
            get
            {
                if (_askAiHttpClient == null)
                {

                    if (string.IsNullOrEmpty(AppID))
                    {
                        throw new ArgumentNullException("AppID is not set");
                    }

                    if (string.IsNullOrEmpty(AppName))
                    {
                        throw new ArgumentNullException("AppName is not set");
                    }

                    if (string.IsNullOrEmpty(AppVersion))
                    {
                        throw new ArgumentNullException("AppVersion is not set");
                    }

                    string proxyAddress = ConfigurationManager.AppSettings["ProxyAddress"];
                    WebProxy proxy = null;

                    if (proxyAddress != null)
                    {
                        proxy = new WebProxy(proxyAddress);
                    }

                    HttpClientHandler handler = new() { Proxy = proxy };

                    // No BaseAddress is set, so calls through AskAiHttpClient must pass absolute
                    // URIs.
                    _askAiHttpClient = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(Convert.ToInt32(ConfigurationManager.AppSettings["ConnectionTimeout"])) };
                    _askAiHttpClient.DefaultRequestHeaders.UserAgent.ParseAdd($"{AppName}/{AppVersion} ({AppID.ToUpper()})");

                    var key = Convert.ToBase64String(new SkrAes128(AppID.ToUpper()).Encode());
                    _askAiHttpClient.DefaultRequestHeaders.Add("X-Skr-Auth", key);
                }

                return _askAiHttpClient;
            }
        }
    }
}
