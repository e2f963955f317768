using Zenrevik.Core;

namespace Zenrevik.ApiClient;

/// <summary>Represents a conversion result and its origin.</summary>
/// <param name="Conversion">The conversion result.</param>
/// <param name="Source">The source that produced the result.</param>
/// <param name="FallbackReason">The reason why fallback was used.</param>
public sealed record HybridConversionResult(
    ConversionResult Conversion,
    ConversionSource Source,
    string? FallbackReason);
