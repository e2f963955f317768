using Zenrevik.Core;

namespace Zenrevik.ApiClient;

/// <summary>Defines API operations used by the desktop and web clients.</summary>
public interface IZenrevikApiClient
{
    /// <summary>Retrieves the public configuration.</summary>
    /// <param name="cancellationToken">A token used to cancel the operation.</param>
    /// <returns>A task that returns the public configuration.</returns>
    Task<ApiPublicConfig> GetPublicConfigAsync(CancellationToken cancellationToken = default);

    /// <summary>Converts a request over HTTPS.</summary>
    /// <param name="request">The conversion request.</param>
    /// <param name="cancellationToken">A token used to cancel the operation.</param>
    /// <returns>A task that returns the conversion result.</returns>
    Task<ConversionResult> ConvertAsync(ConversionRequest request, CancellationToken cancellationToken = default);
}

/// <summary>Specifies the source of a conversion result.</summary>
public enum ConversionSource
{
    /// <summary>The result was produced by the API.</summary>
    Online,
    /// <summary>The result was produced by the local offline engine.</summary>
    Offline
}

/// <summary>Specifies where configuration was resolved from.</summary>
public enum PublicConfigSource
{
    /// <summary>The configuration was loaded from the API.</summary>
    Online,
    /// <summary>The configuration was loaded from the local cache.</summary>
    Cache,
    /// <summary>The configuration is the application's built-in default.</summary>
    BuiltIn
}
