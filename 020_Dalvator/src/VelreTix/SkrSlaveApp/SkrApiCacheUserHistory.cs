/*
 * Sends a GET to history_add_to_cache.php with the app id in the query and throws on a non-success
 * status. The leading slash resolves the path from the root of the BaseUrl host.
 */
using VelreTix.SkrApi;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.WebSockets;
using System.Threading.Tasks;

namespace VelreTix.SkrSlaveApp
{
    internal class SkrApiCacheUserHistory
    {
        private string _appId;

        public SkrApiCacheUserHistory(string appId)
        {
            _appId = appId;
        }

        public async Task Execute()
        {
            var appId = _appId;
            var path = $"/history_add_to_cache.php?appid={appId}";
            var response = await SkrApiHttpClient.HttpClient.GetAsync(path);
            response.EnsureSuccessStatusCode();
        }

    }
}
