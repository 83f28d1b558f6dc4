/*
 * Describes one bonus offer as it arrives in JSON, as a positional record. Each property carries a
 * JsonPropertyName attribute, so the JSON keys stay fixed even if a C# property is renamed. Offer
 * and segment identifiers sit alongside bonus start and end dates, example prices and flags. It
 * also holds nested ValidityPeriod, Image, Product and DiscountLabel values.
 */
using System.Text.Json.Serialization;

namespace DORTENOR.BonusApp.Client.Services.Api;

/// <summary>
/// Record equality compares every property, but the three list properties compare by reference, so
/// two instances deserialized from identical JSON are not equal. The question marks show which
/// properties are declared as possibly null; the other reference-typed properties are declared
/// non-null.
/// </summary>
public record BonusGroup(
    [property: JsonPropertyName("id")]
    string Id,

    [property: JsonPropertyName("offerId")]
    int OfferId,

    [property: JsonPropertyName("offerStartDate")]
    DateOnly OfferStartDate,

    [property: JsonPropertyName("segmentId")]
    int SegmentId,

    [property: JsonPropertyName("segmentDescription")]
    string SegmentDescription,

    [property: JsonPropertyName("bonusStartDate")]
    DateOnly BonusStartDate,

    [property: JsonPropertyName("bonusEndDate")]
    DateOnly BonusEndDate,

    [property: JsonPropertyName("validityPeriod")]
    ValidityPeriod? ValidityPeriod,

    [property: JsonPropertyName("bonusType")]
    string? BonusType,

    [property: JsonPropertyName("promotionType")]
    string PromotionType,

    [property: JsonPropertyName("segmentType")]
    string? SegmentType,

    [property: JsonPropertyName("discountDescription")]
    string DiscountDescription,

    [property: JsonPropertyName("images")]
    IReadOnlyList<Image> Images,

    [property: JsonPropertyName("category")]
    string? Category,

    [property: JsonPropertyName("future")]
    bool Future,

    [property: JsonPropertyName("products")]
    IReadOnlyList<Product> Products,

    [property: JsonPropertyName("shopType")]
    string? ShopType,

    [property: JsonPropertyName("salesUnitSize")]
    string? SalesUnitSize,

    [property: JsonPropertyName("bonusPeriodDescription")]
    string? BonusPeriodDescription,

    [property: JsonPropertyName("exampleFromPrice")]
    double ExampleFromPrice,

    [property: JsonPropertyName("exampleForPrice")]
    double ExampleForPrice,

    [property: JsonPropertyName("exampleHasListPrice")]
    bool ExampleHasListPrice,

    [property: JsonPropertyName("isStapelBonus")]
    bool IsStapelBonus,

    [property: JsonPropertyName("extraDescriptions")]
    IReadOnlyList<string>? ExtraDescriptions,

    [property: JsonPropertyName("discountLabels")]
    IReadOnlyList<DiscountLabel> DiscountLabels,

    [property: JsonPropertyName("storeOnlyPromotion")]
    bool StoreOnlyPromotion
);
