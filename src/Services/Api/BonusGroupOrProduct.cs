/*
 * Pairs a product with a bonus group that may be null.
 */
using System.Text.Json.Serialization;

namespace DORTENOR.BonusApp.Client.Services.Api;

public record BonusGroupOrProduct(
    [property: JsonPropertyName("bonusGroup")]
    BonusGroup? BonusGroup,

    [property: JsonPropertyName("product")]
    Product Product
);
