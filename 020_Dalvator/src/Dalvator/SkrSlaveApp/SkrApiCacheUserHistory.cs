/*
 * Asks the server to add history for one app id to its cache, using the shared static HttpClient.
 * It throws if the response is not a success.
 */
using System.Threading.Tasks;
using Dalvator.SkrApi;

namespace Dalvator.SkrSlaveApp;

class SkrApiCacheUserHistory
{
    public SkrApiCacheUserHistory(string appId)
    {
        _appId = appId;
    }

    private string _appId;

    public async Task Execute()
    {
        var appId = _appId;
        var path = $"/history_add_to_cache.php?appid={appId}";
        (await SkrApiHttpClient.HttpClient.GetAsync(path)).EnsureSuccessStatusCode();
    }
}
