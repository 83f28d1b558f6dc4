using System.Net;
using System.Text;
using System.Text.Json;
using DORTENOR.BonusApp.Client.Services.Api;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;

namespace DORTENOR.BonusApp.Tests;

/// <summary>
/// Answers the IndexedDB stand-in's script from memory, keeping each record as JSON under its
/// "key" like the store does; any other call goes to the inner runtime, or gets default.
/// </summary>
public class InMemoryIndexedDB(IJSRuntime? inner = null) : IJSRuntime
{
    public Dictionary<string, string> Records { get; } = new();

    public void Store(string key, object value) =>
        Records[key] = JsonSerializer.Serialize(new { key, value }, JsonSerializerOptions.Web);

    public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object?[]? args) =>
        InvokeAsync<TValue>(identifier, CancellationToken.None, args);

    public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object?[]? args)
    {
        switch (identifier)
        {
            case "TGIndexedDB.getRecordById":
                return new(Records.TryGetValue((string)args![2]!, out var json)
                    ? JsonSerializer.Deserialize<TValue>(json, JsonSerializerOptions.Web)!
                    : default!);
            case "TGIndexedDB.updateRecord":
                var record = JsonSerializer.Serialize(args![2], JsonSerializerOptions.Web);
                Records[JsonDocument.Parse(record).RootElement.GetProperty("key").GetString()!] = record;
                return default;
        }
        return inner?.InvokeAsync<TValue>(identifier, cancellationToken, args) ?? default;
    }
}

/// <summary>
/// Answers in place of the proxy, by the target path and query escaped into the request's query:
/// from Answers, a token to begin with, and 404 for any other.
/// </summary>
public class FakeApi : HttpMessageHandler
{
    public const string Proxy = "http://proxy.test/?";
    public const string TokenEndpoint = "/mobile-auth/v1/auth/token/anonymous";

    public Dictionary<string, string> Answers { get; } = new()
    {
        [TokenEndpoint] = """{ "access_token": "access", "refresh_token": "refresh", "expires_in": 3600 }"""
    };

    public List<HttpRequestMessage> Requests { get; } = new();

    public static string Target(HttpRequestMessage request) =>
        new Uri(Uri.UnescapeDataString(request.RequestUri!.Query.TrimStart('?'))).PathAndQuery;

    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        Requests.Add(request);
        return Task.FromResult(Answers.TryGetValue(Target(request), out var json)
            ? new HttpResponseMessage { Content = new StringContent(json, Encoding.UTF8, "application/json") }
            : new HttpResponseMessage(HttpStatusCode.NotFound));
    }

    /// <summary>
    /// The app's own registrations, with the proxy prefix set, the HTTP answered here and the JS
    /// runtime given.
    /// </summary>
    public IServiceCollection Register(IServiceCollection services, IJSRuntime jsRuntime)
    {
        AHApiConstants.CorsProxyUrl = Proxy;
        services.AddSingleton(jsRuntime);
        services.AddAHApi();
        services.AddHttpClient<AHApiClient>().ConfigurePrimaryHttpMessageHandler(() => this);
        return services;
    }
}
