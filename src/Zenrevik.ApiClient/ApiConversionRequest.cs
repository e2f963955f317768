/*
 * Holds one conversion request as a JSON body whose property names come from the attributes, not
 * the C# names.
 */
using System.Text.Json.Serialization;

namespace Zenrevik.ApiClient;

/// <summary>
/// Every field, the amount included, is a string, so it is written as JSON text.
/// </summary>
internal sealed record ApiConversionRequest(
    [property: JsonPropertyName("direction")] string Direction,
    [property: JsonPropertyName("amount")] string Amount,
    [property: JsonPropertyName("tareEdPer100Kc")] string TareEdPer100Kc,
    [property: JsonPropertyName("clientFormulaVersion")] string ClientFormulaVersion);
