/*
 * Holds an error body returned by the API, read by the JSON names in the attributes.
 */
using System.Text.Json.Serialization;

namespace Zenrevik.ApiClient;

/// <summary>
/// Every field is nullable, so a missing one binds as null.
/// </summary>
internal sealed record ApiProblemDetails(
    [property: JsonPropertyName("title")] string? Title,
    [property: JsonPropertyName("detail")] string? Detail,
    [property: JsonPropertyName("status")] int? Status,
    [property: JsonPropertyName("correlationId")] string? CorrelationId);
