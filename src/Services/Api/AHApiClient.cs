/*
 * Wraps the HttpClient with typed calls to the bonus page service: an anonymous token, the bonus
 * page metadata, the spotlight section, a segment, and any resource by relative path. Each call
 * reads the JSON body into a model and throws AHApiInvalidResponseException when it deserializes
 * to null. A non-success status surfaces as an exception from the HttpClient call instead.
 */
using System;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace DORTENOR.BonusApp.Client.Services.Api;

public class AHApiClient
{
    private readonly HttpClient _client;

    public AHApiClient(HttpClient client)
    {
        _client = client;
    }

    public async Task<Token> GetAnonymousAuthToken()
    {
        var response = await _client.PostAsJsonAsync(
            AHApiConstants.AnonymousAuthenticationEndpoint,
            new { clientId = AHApiConstants.ClientId });
        
        response.EnsureSuccessStatusCode();

        // ReadFromJsonAsync yields null for a JSON null body, which is turned into the exception
        // rather than returned.
        var token = await response.Content.ReadFromJsonAsync<Token>() ?? 
                    throw new AHApiInvalidResponseException();
        
        return token;
    }
    
    public async Task<BonusPageMetadata> GetBonusPageMetadata()
    {
        var response = await _client.GetFromJsonAsync<BonusPageMetadata>("mobile-services/bonuspage/v1/metadata") ?? 
                       throw new AHApiInvalidResponseException();

        return response;
    }

    public async Task<BonusSection> GetBonusPageSpotlightSection(DateOnly date, string application = AHApiConstants.Application)
    {
        var response = await _client.GetFromJsonAsync<BonusSection>(
            $"mobile-services/bonuspage/v2/section/spotlight?application={application}&date={date:yyyy-MM-dd}") ?? 
                       throw new AHApiInvalidResponseException();

        return response;
    }

    public async Task<T> GetResource<T>(string path)
    {
        // Callers pass paths relative to mobile-services, such as the section URLs listed in the
        // bonus page metadata.
        path = $"mobile-services/{path}";
        
        var response = await _client.GetFromJsonAsync<T>(path);

        if (response is null)
        {
            throw new AHApiInvalidResponseException();
        }

        return response;
    }

    public async Task<BonusGroup> GetBonusPageSegment(DateOnly date, int segmentId, bool includeActivatableDiscount = false)
    {
        // The date goes out as yyyy-MM-dd and the flag as bool text, "True" or "False".
        var response = await _client.GetFromJsonAsync<BonusGroup>(
            $"mobile-services/bonuspage/v1/segment?date={date:yyyy-MM-dd}&segmentId={segmentId}&includeActivatableDiscount={includeActivatableDiscount}") ?? 
                       throw new AHApiInvalidResponseException();

        return response;
    }
}
