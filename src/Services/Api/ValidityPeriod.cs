/*
 * Validity period bound from bonus JSON; start and end stay raw strings, so callers must parse any
 * dates themselves.
 */
using System.Text.Json.Serialization;

namespace DORTENOR.BonusApp.Client.Services.Api;

public record ValidityPeriod(
    [property: JsonPropertyName("start")]
    string Start,
    [property: JsonPropertyName("end")]
    string End,
    [property: JsonPropertyName("description")]
    string Description,
    [property: JsonPropertyName("code")]
    string Code);
