/*
 * Wires up access to a remote API. AddAHApi registers a typed HttpClient with a fixed base address
 * and a delegating handler. It also registers the token provider, IndexedDB-backed local storage
 * and a JSON response cache. AHApiTokenProvider caches an anonymous token per DI scope and fetches
 * a new one from AHApiClient when the token is missing or near expiry. The records map token and
 * bonus-period JSON through explicit property names, so renaming a C# property leaves the wire
 * format unchanged.
 */
using DORTENOR.BonusApp.Client.Services.LocalStorage;
using DORTENOR.BonusApp.Client.Services.ResponseCache;
using Microsoft.Extensions.DependencyInjection;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace DORTENOR.BonusApp.Client.Services.Api
{
    public class AHApiConstants
    {
        public const string Application = "AHWEBSHOP";
        public static readonly string ApiBaseUrl = "https://api.ah.nl";
        public static readonly string ClientId = "your-client-id";
        public static readonly string AnonymousAuthenticationEndpoint = "/mobile-auth/v1/auth/token/anonymous";
        // Prefix the escaped target URL is appended to; the client's configuration can replace it.
        public static string CorsProxyUrl = "https://corsproxy.io?";
    }

    /// <summary>
    /// Base type for API errors, so one catch clause handles both this and
    /// AHApiInvalidResponseException.
    /// </summary>
    public class AHApiException : Exception
    {
        public AHApiException(string message) : base(message)
        {
        }
    }

    public class AHApiInvalidResponseException : AHApiException
    {
        public AHApiInvalidResponseException() : base("Ongeldig respons van de API ontvangen")
        {
        }
    }

    public static class AHApiServiceCollectionExtensions
    {
        static IServiceCollection AddAHApiDevelopmentServices(this IServiceCollection services)
        {
            return services;
        }

        static IServiceCollection AddAHApiProductionServices(this IServiceCollection services)
        {
            return services;
        }

        public static IServiceCollection AddAHApi(this IServiceCollection services)
        {
            // The configure delegate runs for each AHApiClient the factory creates, and the
            // handler added after it joins that client's request pipeline. The handler type must
            // also be registered in the container, as on the next line, or creating the client
            // fails.
            services.AddHttpClient<AHApiClient>((sp, httpClient) =>
            {
                httpClient.BaseAddress = new Uri(AHApiConstants.ApiBaseUrl);
            }).AddHttpMessageHandler<AHApiClientDelegatingHandler>();
            services.AddScoped<AHApiClientDelegatingHandler>();
            services.AddScoped<AHApiTokenProvider>();

            services.AddIndexedDBLocalStorage();
            services.AddScoped<IResponseCache, LocalStorageJsonResponseCache>();

            services.AddAHApiProductionServices();

            return services;
        }
    }

    /// <summary>
    /// Holds at most one token per DI scope, since it is registered scoped. The issue time is
    /// recorded locally because the token only carries a relative lifetime.
    /// </summary>
    public class AHApiTokenProvider
    {
        readonly IServiceProvider _serviceProvider;
        Token _token;
        DateTime? _tokenIssuedAt;

        public AHApiTokenProvider(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public async Task<Token> GetToken()
        {
            // Refetches when nothing is cached or when the token is within 60 seconds of expiry.
            // With ExpiresIn 3600 the token is reused for 3540 seconds after issue. With ExpiresIn
            // 60 or less the margin clamps to 0, so practically every later call refetches.
            if (_token is null || _tokenIssuedAt is null || _tokenIssuedAt.Value.AddSeconds(Math.Max(0, _token.ExpiresIn - 60)) < DateTime.UtcNow)
            {
                // The client is resolved from the provider at the moment a token is needed, not
                // injected through the constructor.
                var client = _serviceProvider.GetRequiredService<AHApiClient>();
                _token = await client.GetAnonymousAuthToken();
                // Timestamped after the await returns, so the lifetime is counted from receipt
                // rather than from when the server issued it.
                _tokenIssuedAt = DateTime.UtcNow;
            }
            return _token;
        }
    }

    /// <summary>
    /// ExpiresIn is a lifetime in seconds, as GetToken passes it to AddSeconds.
    /// </summary>
    public record Token(
        [property: JsonPropertyName("access_token")] string AccessToken,
        [property: JsonPropertyName("refresh_token")] string RefreshToken,
        [property: JsonPropertyName("expires_in")] int ExpiresIn);
    public record Image(
        [property: JsonPropertyName("width")] int Width,
        [property: JsonPropertyName("height")] int Height,
        [property: JsonPropertyName("url")] string Url
    );
    /// <summary>
    /// The start and end dates deserialize as date-only values with no time of day or zone.
    /// </summary>
    public record BonusPeriod(
        [property: JsonPropertyName("bonusStartDate")] DateOnly BonusStartDate,
        [property: JsonPropertyName("bonusEndDate")] DateOnly BonusEndDate,
        [property: JsonPropertyName("urlMetadataList")] IReadOnlyList<BonusPeriodUrlMetadata> UrlMetadataList,
        [property: JsonPropertyName("mmiBannerUrl")] string MmiBannerUrl,
        [property: JsonPropertyName("mmiBanner2Url")] string MmiBanner2Url,
        [property: JsonPropertyName("adheseSlot1")] string AdheseSlot1,
        [property: JsonPropertyName("adheseSlot2")] string AdheseSlot2,
        [property: JsonPropertyName("bonusFolderUrl")] string BonusFolderUrl
    );
    public record BonusPageMetadata(
        [property: JsonPropertyName("periods")] IReadOnlyList<BonusPeriod> Periods
    );
    public record BonusPeriodUrlMetadata(
        [property: JsonPropertyName("url")] string Url,
        [property: JsonPropertyName("count")] int Count,
        [property: JsonPropertyName("images")] IReadOnlyList<Image> Images,
        [property: JsonPropertyName("bonusType")] string BonusType,
        [property: JsonPropertyName("description")] string Description
    );
}
