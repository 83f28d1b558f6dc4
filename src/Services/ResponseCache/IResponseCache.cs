namespace DORTENOR.BonusApp.Client.Services.ResponseCache;

/// <summary>
/// Stores API responses by request and hands them back, null on a miss.
/// </summary>
public interface IResponseCache
{
    Task CacheResponse(HttpRequestMessage requestMessage, HttpResponseMessage responseMessage);

    Task<HttpResponseMessage?> GetCachedResponse(HttpRequestMessage requestMessage);
}
