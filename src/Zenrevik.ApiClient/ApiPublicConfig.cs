namespace Zenrevik.ApiClient;

/// <summary>Public configuration values provided by the API.</summary>
/// <param name="ConfigVersion">The public configuration version.</param>
/// <param name="FormulaVersion">The version of the conversion formula.</param>
/// <param name="MaximumInput">The maximum allowed input amount.</param>
/// <param name="MaximumFractionDigits">The maximum number of fraction digits.</param>
/// <param name="SupportedLocales">The supported locale identifiers.</param>
/// <param name="MinimumDesktopVersion">The minimum supported desktop client version.</param>
/// <param name="MinimumWebBuild">The minimum supported web build identifier.</param>
/// <param name="CachedAtUtc">The timestamp at which the configuration was cached.</param>
public sealed record ApiPublicConfig(
    string ConfigVersion,
    string FormulaVersion,
    decimal MaximumInput,
    int MaximumFractionDigits,
    IReadOnlyList<string> SupportedLocales,
    string? MinimumDesktopVersion,
    string? MinimumWebBuild,
    DateTimeOffset CachedAtUtc);
