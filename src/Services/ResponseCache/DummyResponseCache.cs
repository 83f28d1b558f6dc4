/*
 * Implements IResponseCache without storing anything: CacheResponse does nothing and
 * GetCachedResponse always returns null, so every request goes to the network.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using DORTENOR.BonusApp.Client.Services.LocalStorage;

namespace DORTENOR.BonusApp.Client.Services.ResponseCache;

public class DummyResponseCache : IResponseCache
{
    public Task CacheResponse(HttpRequestMessage requestMessage, HttpResponseMessage responseMessage)
    {
        return Task.CompletedTask;
    }

    public Task<HttpResponseMessage?> GetCachedResponse(HttpRequestMessage requestMessage)
    {
        return Task.FromResult<HttpResponseMessage?>(null);
    }
}
