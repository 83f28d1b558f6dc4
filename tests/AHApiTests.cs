/*
 * Drives AHApiClient and AHApiTokenProvider through the app's own registrations. FakeApi answers
 * the HTTP calls in place of the proxy, and InMemoryIndexedDB stands in for the browser store, so
 * each test can count requests and inspect cached records. xUnit builds a new instance for each
 * test, so every test gets its own fake, store and service provider.
 */
using DORTENOR.BonusApp.Client.Services.Api;
using Microsoft.Extensions.DependencyInjection;

namespace DORTENOR.BonusApp.Tests;

public class AHApiTests
{
    private const string Metadata = "/mobile-services/bonuspage/v1/metadata";

    private readonly FakeApi _api = new();
    private readonly InMemoryIndexedDB _indexedDB = new();
    private readonly ServiceProvider _services;

    public AHApiTests()
    {
        _services = _api.Register(new ServiceCollection(), _indexedDB).BuildServiceProvider();
        // Metadata answers with no periods by default, so a plain GetBonusPageMetadata call
        // succeeds. A test that needs content either fills the cache or overrides an answer.
        _api.Answers[Metadata] = """{ "periods": [] }""";
    }

    private AHApiClient Client => _services.GetRequiredService<AHApiClient>();

    [Fact]
    public async Task CallGoesThroughProxyWithTokenAndOnlyItsAnswerIsStored()
    {
        await Client.GetBonusPageMetadata();

        var tokenRequest = _api.Requests[0];
        var metadataRequest = _api.Requests[1];
        Assert.Equal(FakeApi.Proxy + Uri.EscapeDataString("https://api.ah.nl" + FakeApi.TokenEndpoint), tokenRequest.RequestUri!.AbsoluteUri);
        Assert.Null(tokenRequest.Headers.Authorization);
        Assert.Equal(FakeApi.Proxy + Uri.EscapeDataString("https://api.ah.nl" + Metadata), metadataRequest.RequestUri!.AbsoluteUri);
        Assert.Equal("Bearer access", metadataRequest.Headers.Authorization!.ToString());
        // Only the metadata response reaches IndexedDB, keyed by the string form of its proxied
        // URI. The token response is never stored.
        Assert.Equal([metadataRequest.RequestUri.ToString()], _indexedDB.Records.Keys);
    }

    [Fact]
    public async Task CachedAnswerIsServedWithoutNetworkOrToken()
    {
        // The key is built the same way the client builds its lookup key, so the stored record is
        // a hit. Serving it must need no request at all, not even one for a token.
        _indexedDB.Store(new Uri(FakeApi.Proxy + Uri.EscapeDataString("https://api.ah.nl" + Metadata)).ToString(),
            """{ "periods": [ { "bonusStartDate": "2024-03-04", "bonusEndDate": "2024-03-10", "urlMetadataList": [] } ] }""");

        var metadata = await Client.GetBonusPageMetadata();

        Assert.Equal(new DateOnly(2024, 3, 4), Assert.Single(metadata.Periods).BonusStartDate);
        Assert.Empty(_api.Requests);
    }

    /// <summary>
    /// Both calls happen right after the first fetch. With a lifetime of 3600 s the second call
    /// reuses the token, giving one request. With 60 s, just under sixty seconds remain by the
    /// second call, so it fetches again, giving two.
    /// </summary>
    [Theory]
    [InlineData(3600, 1)]
    [InlineData(60, 2)]
    public async Task TokenIsReusedUntilFewerThanSixtySecondsRemain(int expiresIn, int tokenRequests)
    {
        _api.Answers[FakeApi.TokenEndpoint] = $$"""{ "access_token": "access", "expires_in": {{expiresIn}} }""";
        var tokenProvider = _services.GetRequiredService<AHApiTokenProvider>();

        await tokenProvider.GetToken();
        await tokenProvider.GetToken();

        Assert.Equal(tokenRequests, _api.Requests.Count);
    }

    [Fact]
    public async Task SegmentAndSpotlightSendTheDateAsYearMonthDay()
    {
        // FakeApi matches on the exact target path and query, so these keys pin the format: the
        // date as yyyy-MM-dd, the flag as False, and application=AHWEBSHOP. Any other form would
        // get a 404.
        _api.Answers["/mobile-services/bonuspage/v1/segment?date=2024-03-05&segmentId=7&includeActivatableDiscount=False"] = """{ "segmentId": 7 }""";
        _api.Answers["/mobile-services/bonuspage/v2/section/spotlight?application=AHWEBSHOP&date=2024-03-05"] = """{ "sectionType": "spotlight" }""";

        Assert.Equal(7, (await Client.GetBonusPageSegment(new DateOnly(2024, 3, 5), 7)).SegmentId);
        Assert.Equal("spotlight", (await Client.GetBonusPageSpotlightSection(new DateOnly(2024, 3, 5))).SectionType);
    }
}
