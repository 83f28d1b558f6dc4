/*
 * Caches HTTP responses in local storage as their body text, keyed by the full request URI. A hit
 * is rebuilt as a 200 response with JSON content and an x-from-cache header, so the original
 * status and headers are not kept. Nothing here removes an entry once stored.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;
using DORTENOR.BonusApp.Client.Services.LocalStorage;

namespace DORTENOR.BonusApp.Client.Services.ResponseCache;

public class LocalStorageJsonResponseCache : IResponseCache
{
    private readonly ILocalStorageService _localStorage;

    public LocalStorageJsonResponseCache(ILocalStorageService localStorage)
    {
        _localStorage = localStorage;
    }

    public async Task CacheResponse(HttpRequestMessage requestMessage, HttpResponseMessage responseMessage)
    {
        var requestUri = requestMessage.RequestUri!.ToString();
        
        var responseContent = await responseMessage.Content.ReadAsStringAsync();
        
        await _localStorage.SetItemAsync(requestUri, responseContent);
    }

    public async Task<HttpResponseMessage?> GetCachedResponse(HttpRequestMessage requestMessage)
    {
        var requestUri = requestMessage.RequestUri!.ToString();
        
        // The key must match exactly, query included, so the same resource under another date or
        // segment is a separate entry.
        var cachedResponse = await _localStorage.GetItemAsync<string>(requestUri);

        if (cachedResponse is null)
        {
            return null;
        }
        
        return new HttpResponseMessage
        {
            StatusCode = HttpStatusCode.OK,
            Content = new StringContent(cachedResponse, new MediaTypeHeaderValue("application/json")),
            Headers =
            {
                { "x-from-cache", "true" }
            }
        };
    }
}
