using Zenrevik.Core;

namespace Zenrevik.ApiClient;

/// <summary>Coordinates online calculation with an offline fallback.</summary>
public sealed class HybridConversionService
{
    /// <summary>
    /// Holds UTC ticks until which online calls are skipped; zero means no cooldown, and it is read
    /// and written with Interlocked so concurrent calls see a whole 64-bit value.
    /// </summary>
    private long _offlineUntilUtcTicks;
    private readonly IZenrevikApiClient _apiClient;
    private readonly ConversionEngine _localEngine;
    private readonly TimeSpan _offlineCooldown;
    private readonly bool _preferLocal;

    /// <summary>Initialises a new instance of the <see cref="HybridConversionService" /> class.</summary>
    /// <param name="apiClient">The API client.</param>
    /// <param name="localEngine">The deterministic local conversion engine.</param>
    /// <param name="offlineCooldown">The delay after which online conversion is attempted again.</param>
    /// <param name="preferLocal">Specifies whether local conversion should always be used.</param>
    public HybridConversionService(
        IZenrevikApiClient apiClient,
        ConversionEngine? localEngine = null,
        TimeSpan? offlineCooldown = null,
        bool preferLocal = false)
    {
        _apiClient = apiClient ?? throw new ArgumentNullException(nameof(apiClient));
        _localEngine = localEngine ?? new ConversionEngine();
        // With the 30-second default, a failure at 12:00:00 keeps conversions local until
        // 12:00:30.
        _offlineCooldown = offlineCooldown ?? TimeSpan.FromSeconds(30);
        _preferLocal = preferLocal;
    }

    /// <summary>Converts an amount online when possible and locally when the API is unavailable.</summary>
    /// <param name="request">The conversion request.</param>
    /// <param name="cancellationToken">A token used to cancel the operation.</param>
    /// <returns>A task that returns the conversion result and its source.</returns>
    public async Task<HybridConversionResult> ConvertAsync(
        ConversionRequest request,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(request);

        // Local mode never touches the API, so the cooldown field is neither read nor changed.
        if (_preferLocal)
        {
            return new HybridConversionResult(
                _localEngine.Convert(request),
                ConversionSource.Offline,
                "Local conversion mode is active.");
        }

        // Compares UTC ticks on both sides, so local time-zone changes cannot shorten or extend
        // the pause.
        if (DateTimeOffset.UtcNow.UtcTicks < Interlocked.Read(ref _offlineUntilUtcTicks))
        {
            return new HybridConversionResult(
                _localEngine.Convert(request),
                ConversionSource.Offline,
                "The API retry cooldown is active.");
        }

        try
        {
            var result = await _apiClient.ConvertAsync(request, cancellationToken);
            // A success clears any pending cooldown, so a later failure starts a fresh pause from
            // its own time.
            Interlocked.Exchange(ref _offlineUntilUtcTicks, 0);
            return new HybridConversionResult(result, ConversionSource.Online, null);
        }
        catch (ZenrevikApiException exception)
        {
            // Only ZenrevikApiException triggers the fallback; caller cancellation and other
            // exceptions propagate without setting a cooldown.
            Interlocked.Exchange(
                ref _offlineUntilUtcTicks,
                (DateTimeOffset.UtcNow + _offlineCooldown).UtcTicks);
            return new HybridConversionResult(_localEngine.Convert(request), ConversionSource.Offline, exception.Message);
        }
    }
}
