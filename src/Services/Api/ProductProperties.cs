/*
 * Describes one product's property bag as returned by the API, so that System.Text.Json can read
 * it straight into an immutable object. Each JSON key is bound to a C# name through a
 * JsonPropertyName attribute, and every value is read as a list of strings. Nothing here filters
 * or interprets the values. Callers only read the lists that the serializer fills in through the
 * record's constructor.
 */
using System.Text.Json.Serialization;

namespace DORTENOR.BonusApp.Client.Services.Api;

/// <summary>
/// The property: target puts each attribute on the generated property, not the constructor
/// parameter. That is where System.Text.Json looks for the JSON name, and it then pairs each
/// property with the parameter of the same C# name. With default options, a key missing from the
/// payload passes null for that parameter rather than an empty list, so callers should check for
/// null before reading a list. A key whose value is a bare string instead of an array, for example
/// "nutriscore": "B" rather than ["B"], cannot be read into IReadOnlyList&lt;string&gt; and makes
/// deserialization throw a JsonException. Record equality compares the list references, so two
/// instances read from identical JSON are not equal.
/// </summary>
public record ProductProperties(
    [property: JsonPropertyName("sp_exclude_intolerance_geen_lactose")] IReadOnlyList<string> SpExcludeIntoleranceGeenLactose,
    [property: JsonPropertyName("np_rijping")] IReadOnlyList<string> NpRijping,
    [property: JsonPropertyName("sp_include_intolerance_geen_kreeftachtigen")] IReadOnlyList<string> SpIncludeIntoleranceGeenKreeftachtigen,
    [property: JsonPropertyName("sp_include_intolerance_geen_soja")] IReadOnlyList<string> SpIncludeIntoleranceGeenSoja,
    [property: JsonPropertyName("da_sugar_added_or_no_sugar_added")] IReadOnlyList<string> DaSugarAddedOrNoSugarAdded,
    [property: JsonPropertyName("sp_include_intolerance_geen_vis")] IReadOnlyList<string> SpIncludeIntoleranceGeenVis,
    [property: JsonPropertyName("sp_include_dieet_laag_suiker")] IReadOnlyList<string> SpIncludeDieetLaagSuiker,
    [property: JsonPropertyName("da_taste")] IReadOnlyList<string> DaTaste,
    [property: JsonPropertyName("sp_include_dieet_vegetarisch")] IReadOnlyList<string> SpIncludeDieetVegetarisch,
    [property: JsonPropertyName("sp_include_intolerance_geen_lupine")] IReadOnlyList<string> SpIncludeIntoleranceGeenLupine,
    [property: JsonPropertyName("da_maturity")] IReadOnlyList<string> DaMaturity,
    [property: JsonPropertyName("sp_include_intolerance_geen_pindas")] IReadOnlyList<string> SpIncludeIntoleranceGeenPindas,
    [property: JsonPropertyName("da_animal_species")] IReadOnlyList<string> DaAnimalSpecies,
    [property: JsonPropertyName("np_verpakking")] IReadOnlyList<string> NpVerpakking,
    [property: JsonPropertyName("np_lokaal")] IReadOnlyList<string> NpLokaal,
    [property: JsonPropertyName("sp_exclude_intolerance_geen_melk")] IReadOnlyList<string> SpExcludeIntoleranceGeenMelk,
    [property: JsonPropertyName("sp_exclude_dieet_laag_vet")] IReadOnlyList<string> SpExcludeDieetLaagVet,
    [property: JsonPropertyName("sp_include_intolerance_geen_mosterd")] IReadOnlyList<string> SpIncludeIntoleranceGeenMosterd,
    [property: JsonPropertyName("nutriscore")] IReadOnlyList<string> Nutriscore,
    [property: JsonPropertyName("sp_include_intolerance_geen_sulfiet")] IReadOnlyList<string> SpIncludeIntoleranceGeenSulfiet,
    [property: JsonPropertyName("da_salted_or_not_salted")] IReadOnlyList<string> DaSaltedOrNotSalted,
    [property: JsonPropertyName("sp_include_intolerance_geen_sesam")] IReadOnlyList<string> SpIncludeIntoleranceGeenSesam,
    [property: JsonPropertyName("da_fat_content")] IReadOnlyList<string> DaFatContent,
    [property: JsonPropertyName("sp_exclude_dieet_laag_zout")] IReadOnlyList<string> SpExcludeDieetLaagZout,
    [property: JsonPropertyName("da_free_of_sugar")] IReadOnlyList<string> DaFreeOfSugar,
    [property: JsonPropertyName("sp_exclude_dieet_veganistisch")] IReadOnlyList<string> SpExcludeDieetVeganistisch,
    [property: JsonPropertyName("sp_include_intolerance_geen_schelpdieren")] IReadOnlyList<string> SpIncludeIntoleranceGeenSchelpdieren,
    [property: JsonPropertyName("sp_include_intolerance_geen_eieren")] IReadOnlyList<string> SpIncludeIntoleranceGeenEieren,
    [property: JsonPropertyName("sp_include_intolerance_geen_noten")] IReadOnlyList<string> SpIncludeIntoleranceGeenNoten,
    [property: JsonPropertyName("np_vorm")] IReadOnlyList<string> NpVorm,
    [property: JsonPropertyName("da_accreditation")] IReadOnlyList<string> DaAccreditation,
    [property: JsonPropertyName("sp_include_intolerance_geen_selderij")] IReadOnlyList<string> SpIncludeIntoleranceGeenSelderij,
    [property: JsonPropertyName("da_cutting_method")] IReadOnlyList<string> DaCuttingMethod,
    [property: JsonPropertyName("da_regionalism")] IReadOnlyList<string> DaRegionalism,
    [property: JsonPropertyName("sp_include_intolerance_geen_gluten")] IReadOnlyList<string> SpIncludeIntoleranceGeenGluten,
    [property: JsonPropertyName("sp_exclude_dieet_vegetarisch")] IReadOnlyList<string> SpExcludeDieetVegetarisch
    );
