/*
 * Holds the server's reply to a conversion request, read from JSON by the attribute names. It
 * repeats the inputs and adds the result, its unit and the formula version.
 */
using System.Text.Json.Serialization;

namespace Zenrevik.ApiClient;

/// <summary>
/// All fields are strings except RoundedFractionDigits, which is read as a JSON number.
/// </summary>
internal sealed record ApiConversionResponse(
    [property: JsonPropertyName("direction")] string Direction,
    [property: JsonPropertyName("inputAmount")] string InputAmount,
    [property: JsonPropertyName("tareEdPer100Kc")] string TareEdPer100Kc,
    [property: JsonPropertyName("resultAmount")] string ResultAmount,
    [property: JsonPropertyName("resultUnit")] string ResultUnit,
    [property: JsonPropertyName("formulaVersion")] string FormulaVersion,
    [property: JsonPropertyName("roundedFractionDigits")] int RoundedFractionDigits);
