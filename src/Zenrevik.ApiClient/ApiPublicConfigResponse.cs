/*
 * Holds the API's public settings, read from JSON. They cover the input limit, fraction digits,
 * formula and config versions, supported locales, and the lowest desktop and web builds.
 */
using System.Text.Json.Serialization;

namespace Zenrevik.ApiClient;

/// <summary>
/// MaximumInput and the versions are strings. MaximumFractionDigits is read as a JSON number and
/// SupportedLocales as an array.
/// </summary>
internal sealed record ApiPublicConfigResponse(
    [property: JsonPropertyName("configVersion")] string ConfigVersion,
    [property: JsonPropertyName("formulaVersion")] string FormulaVersion,
    [property: JsonPropertyName("maximumInput")] string MaximumInput,
    [property: JsonPropertyName("maximumFractionDigits")] int MaximumFractionDigits,
    [property: JsonPropertyName("supportedLocales")] IReadOnlyList<string> SupportedLocales,
    [property: JsonPropertyName("minimumDesktopVersion")] string MinimumDesktopVersion,
    [property: JsonPropertyName("minimumWebBuild")] string MinimumWebBuild);
