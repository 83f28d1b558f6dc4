/*
 * Holds one product as a positional record that System.Text.Json can build from a JSON product
 * object: each constructor parameter's generated property carries a JsonPropertyName attribute
 * giving its camelCase JSON key. The constructor parameters are matched to those properties by
 * name, so the attributes decide which JSON field fills which value. Disabling nullable context
 * lets the string, list and nested members be null without warnings when a key is absent. The only
 * member beyond the mapped data is a link to the product page, computed from the id.
 */
#nullable disable

using System.Text.Json.Serialization;

namespace DORTENOR.BonusApp.Client.Services.Api;

/// <summary>
/// Being a record, two instances compare equal when every member is equal. The list members compare
/// by reference, not by their contents.
/// </summary>
public record Product(
    [property: JsonPropertyName("webshopId")] int WebshopId,
    [property: JsonPropertyName("hqId")] int HqId,
    [property: JsonPropertyName("title")] string Title,
    [property: JsonPropertyName("brand")] string Brand,
    [property: JsonPropertyName("isSample")] bool IsSample,
    [property: JsonPropertyName("salesUnitSize")] string SalesUnitSize,
    [property: JsonPropertyName("unitPriceDescription")] string UnitPriceDescription,
    [property: JsonPropertyName("images")] IReadOnlyList<Image> Images,
    [property: JsonPropertyName("segmentId")] string SegmentId,
    [property: JsonPropertyName("bonusSegmentId")] int BonusSegmentId,
    [property: JsonPropertyName("offerId")] int OfferId,
    [property: JsonPropertyName("offerStartDate")] DateOnly OfferStartDate,
    [property: JsonPropertyName("bonusSegmentDescription")] string BonusSegmentDescription,
    [property: JsonPropertyName("extraDescriptions")] IReadOnlyList<object> ExtraDescriptions,
    [property: JsonPropertyName("discountType")] string DiscountType,
    [property: JsonPropertyName("promotionType")] string PromotionType,
    [property: JsonPropertyName("segmentType")] string SegmentType,
    [property: JsonPropertyName("isInfiniteBonus")] bool IsInfiniteBonus,
    [property: JsonPropertyName("bonusMechanism")] string BonusMechanism,
    [property: JsonPropertyName("bonusStartDate")] DateOnly BonusStartDate,
    [property: JsonPropertyName("bonusEndDate")] DateOnly BonusEndDate,
    [property: JsonPropertyName("bonusPeriodDescription")] string BonusPeriodDescription,
    [property: JsonPropertyName("priceBeforeBonus")] double PriceBeforeBonus,
    [property: JsonPropertyName("hasListPrice")] bool HasListPrice,
    [property: JsonPropertyName("isStapelBonus")] bool IsStapelBonus,
    [property: JsonPropertyName("isBonus")] bool IsBonus,
    [property: JsonPropertyName("shopType")] string ShopType,
    [property: JsonPropertyName("orderAvailabilityStatus")] string OrderAvailabilityStatus,
    [property: JsonPropertyName("availableOnline")] bool AvailableOnline,
    [property: JsonPropertyName("isOrderable")] bool IsOrderable,
    [property: JsonPropertyName("mainCategory")] string MainCategory,
    [property: JsonPropertyName("subCategory")] string SubCategory,
    [property: JsonPropertyName("subCategoryId")] int SubCategoryId,
    [property: JsonPropertyName("propertyIcons")] IReadOnlyList<string> PropertyIcons,
    [property: JsonPropertyName("properties")] ProductProperties Properties,
    [property: JsonPropertyName("isPreviouslyBought")] bool IsPreviouslyBought,
    [property: JsonPropertyName("nix18")] bool Nix18,
    [property: JsonPropertyName("descriptionHighlights")] string DescriptionHighlights,
    [property: JsonPropertyName("descriptionFull")] string DescriptionFull
)
{
    // Computed on every read, not stored, and carries no JSON name. It appends "wi" and the id to
    // a fixed product-page address, so a WebshopId of 12345 yields an address ending in "wi12345".
    public string WebshopUrl => $"https://www.ah.nl/producten/product/wi{WebshopId}";
}
