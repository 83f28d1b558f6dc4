/*
 * Immutable record that System.Text.Json fills from one section of a bonus response; image entries
 * are typed object, so each arrives as a JsonElement.
 */
using System.Text.Json.Serialization;

namespace DORTENOR.BonusApp.Client.Services.Api;

public record BonusSection(
    [property: JsonPropertyName("sectionType")]
    string SectionType,
    [property: JsonPropertyName("sectionDescription")]
    string SectionDescription,
    [property: JsonPropertyName("bonusGroupOrProducts")]
    IReadOnlyList<BonusGroupOrProduct> BonusGroupOrProducts,
    [property: JsonPropertyName("sectionImage")]
    IReadOnlyList<object> SectionImage);
