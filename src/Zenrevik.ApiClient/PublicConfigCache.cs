using System.Text.Json;

namespace Zenrevik.ApiClient;

/// <summary>Persists the last valid public configuration for offline startup.</summary>
public sealed class PublicConfigCache
{
    /// <summary>
    /// Indented output is for readability of the on-disk file only; reading accepts either form.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web)
    {
        WriteIndented = true,
    };
    private readonly string _cachePath;

    /// <summary>Initialises a new instance of the <see cref="PublicConfigCache" /> class.</summary>
    /// <param name="cachePath">The file path used for cache storage.</param>
    public PublicConfigCache(string? cachePath = null)
    {
        _cachePath = cachePath ?? Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "Zenrevik",
            "public-config.json");
    }

    /// <summary>Atomically stores the configuration.</summary>
    /// <param name="config">The configuration to store.</param>
    /// <param name="cancellationToken">A token used to cancel the operation.</param>
    public async Task SaveAsync(ApiPublicConfig config, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(config);
        Directory.CreateDirectory(Path.GetDirectoryName(_cachePath)
            ?? throw new InvalidOperationException("The public configuration cache path has no directory."));
        // Writing to a side file and then moving it means a crash mid-write leaves the previous
        // cache intact.
        var temporaryPath = _cachePath + ".tmp";
        // The stream is closed before the move, so the file is fully flushed and not locked when
        // it is renamed.
        await using (var stream = File.Create(temporaryPath))
        {
            await JsonSerializer.SerializeAsync(stream, config, JsonOptions, cancellationToken);
        }

        File.Move(temporaryPath, _cachePath, overwrite: true);
    }

    /// <summary>Loads the cached configuration when a readable file exists.</summary>
    /// <param name="cancellationToken">A token used to cancel the operation.</param>
    /// <returns>The cached configuration, or <see langword="null" /> when it is unavailable or invalid.</returns>
    public async Task<ApiPublicConfig?> TryLoadAsync(CancellationToken cancellationToken = default)
    {
        // A missing file is the normal first-run case and returns null without throwing.
        if (!File.Exists(_cachePath))
        {
            return null;
        }

        try
        {
            await using var stream = File.OpenRead(_cachePath);
            return await JsonSerializer.DeserializeAsync<ApiPublicConfig>(
                stream,
                JsonOptions,
                cancellationToken);
        }
        catch (JsonException)
        {
            return null;
        }
        catch (IOException)
        {
            return null;
        }
    }
}
