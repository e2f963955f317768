namespace Zenrevik.ApiClient;

/// <summary>Represents a resolved public configuration and its origin.</summary>
/// <param name="Config">The resolved configuration.</param>
/// <param name="Source">The source that provided the configuration.</param>
public sealed record PublicConfigResolution(
    ApiPublicConfig Config,
    PublicConfigSource Source);
