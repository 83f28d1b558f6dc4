/*
 * Sits in the HttpClient pipeline and routes each asynchronous request through the CORS proxy by
 * appending the escaped absolute URI to the proxy prefix. It answers from the response cache when
 * it can. Otherwise it adds a bearer token from the token provider unless the path is public,
 * sends the request, and caches successful responses other than the anonymous authentication call.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using DORTENOR.BonusApp.Client.Services.ResponseCache;

namespace DORTENOR.BonusApp.Client.Services.Api;

using static AHApiConstants;

public class AHApiClientDelegatingHandler : DelegatingHandler
{
    private static readonly HashSet<string> _publicEndpoints = new() { AnonymousAuthenticationEndpoint };
    private readonly AHApiTokenProvider _tokenProvider;

    private readonly IResponseCache _responseCache;

    public AHApiClientDelegatingHandler(AHApiTokenProvider tokenProvider, IResponseCache responseCache)
    {
        _tokenProvider = tokenProvider;
        _responseCache = responseCache;
    }
    
    protected override HttpResponseMessage Send(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        return base.Send(request, cancellationToken);
    }
    
    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // The path is read before the URI is rewritten, so the endpoint checks below see the
        // service path, not the proxy's.
        var endPoint = request.RequestUri!.LocalPath;
        
        request.RequestUri = new Uri($"{CorsProxyUrl}{Uri.EscapeDataString(request.RequestUri.AbsoluteUri)}");

        // The lookup runs before the token is fetched, so a cache hit costs no token request.
        var cachedResp = await _responseCache.GetCachedResponse(request);
        if (cachedResp is not null)
        {
            return cachedResp;
        }
        
        if (!_publicEndpoints.Contains(endPoint))
        {
            var token = await _tokenProvider.GetToken();
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token.AccessToken);
        }

        var resp = await base.SendAsync(request, cancellationToken);
        
        // Token responses are never stored, so each new token comes from the network.
        if (endPoint != AnonymousAuthenticationEndpoint && resp.IsSuccessStatusCode)
        {
            await _responseCache.CacheResponse(request, resp);
        }
        return resp;
    }
}
