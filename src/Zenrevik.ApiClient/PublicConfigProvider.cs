using Zenrevik.Core;

namespace Zenrevik.ApiClient;

/// <summary>Resolves public configuration from the API, cache, or built-in defaults.</summary>
public sealed class PublicConfigProvider
{
    private readonly IZenrevikApiClient _apiClient;
    private readonly PublicConfigCache _cache;

    /// <summary>Initialises a new instance of the <see cref="PublicConfigProvider" /> class.</summary>
    /// <param name="apiClient">The API client.</param>
    /// <param name="cache">The cache used for offline startup.</param>
    public PublicConfigProvider(IZenrevikApiClient apiClient, PublicConfigCache? cache = null)
    {
        _apiClient = apiClient ?? throw new ArgumentNullException(nameof(apiClient));
        _cache = cache ?? new PublicConfigCache();
    }

    /// <summary>Gets the freshest available configuration without failing when the API is unavailable.</summary>
    /// <param name="cancellationToken">A token used to cancel the operation.</param>
    /// <returns>The resolved configuration and its source.</returns>
    public async Task<PublicConfigResolution> ResolveAsync(CancellationToken cancellationToken = default)
    {
        try
        {
            // The cache is only written after a successful fetch, so an API failure never
            // overwrites the last good copy.
            var remote = await _apiClient.GetPublicConfigAsync(cancellationToken);
            try
            {
                // Cancellation during the save is not caught and propagates, even though the
                // remote fetch already succeeded.
                await _cache.SaveAsync(remote, cancellationToken);
            }
            catch (IOException)
            {
                // A caching failure should not prevent an otherwise valid calculator from starting.
            }
            catch (UnauthorizedAccessException)
            {
                // A caching failure should not prevent an otherwise valid calculator from starting.
            }

            return new PublicConfigResolution(remote, PublicConfigSource.Online);
        }
        catch (ZenrevikApiException)
        {
            // Only API failures reach this fallback; a cancellation from the fetch propagates
            // instead.
            var cached = await _cache.TryLoadAsync(cancellationToken);
            return cached is null
                ? new PublicConfigResolution(CreateBuiltInConfig(), PublicConfigSource.BuiltIn)
                : new PublicConfigResolution(cached, PublicConfigSource.Cache);
        }
    }

    /// <summary>
    /// Uses the same formula version that the HTTP client requires, so built-in settings match the
    /// local engine; the timestamp records creation time, not a real cache time.
    /// </summary>
    private static ApiPublicConfig CreateBuiltInConfig() => new(
        "built-in",
        ZenrevikRules.FormulaVersion,
        ZenrevikRules.MaximumInput,
        ZenrevikRules.MaximumFractionDigits,
        ZenrevikRules.SupportedLocales,
        MinimumDesktopVersion: null,
        MinimumWebBuild: null,
        DateTimeOffset.UtcNow);
}
