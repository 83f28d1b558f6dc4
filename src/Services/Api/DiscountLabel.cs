/*
 * Discount label bound from bonus JSON; an absent count or freeCount stays null, whereas a missing
 * percentage defaults to 0.
 */
using System.Text.Json.Serialization;

namespace DORTENOR.BonusApp.Client.Services.Api;

public record DiscountLabel(
    [property: JsonPropertyName("code")]
    string Code,
    [property: JsonPropertyName("defaultDescription")]
    string DefaultDescription,
    [property: JsonPropertyName("percentage")]
    int Percentage,
    [property: JsonPropertyName("count")]
    int? Count,
    [property: JsonPropertyName("freeCount")]
    int? FreeCount);
