/*
 * Sends conversion and configuration calls to the Zenrevik HTTP API and maps the JSON replies back
 * to core types. Each public method calls SendAsync, which returns only successful responses and
 * turns HTTP error statuses, timeouts and connection errors into ZenrevikApiException.
 * ReadRequiredJsonAsync then deserializes the body and reports null or malformed JSON the same
 * way. Amounts travel as invariant-culture strings, and directions travel as fixed text tokens
 * mapped by ToApiDirection and ParseDirection.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Zenrevik.Core;

namespace Zenrevik.ApiClient;

/// <summary>Calls Zenrevik API endpoints over HTTPS using typed DTOs.</summary>
public sealed class ZenrevikHttpApiClient : IZenrevikApiClient
{
    private readonly HttpClient _httpClient;
    private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);

    /// <summary>Initialises a new instance of the <see cref="ZenrevikHttpApiClient" /> class.</summary>
    /// <param name="httpClient">The configured HTTP client.</param>
    public ZenrevikHttpApiClient(HttpClient httpClient)
    {
        ArgumentNullException.ThrowIfNull(httpClient);
        // Relative paths such as "api/v1/config" are resolved against BaseAddress, so a client
        // without one is rejected here rather than on the first request.
        if (httpClient.BaseAddress is null)
        {
            throw new ArgumentException("The HTTP client must have a base address.", nameof(httpClient));
        }

        _httpClient = httpClient;
    }

    /// <inheritdoc />
    public async Task<ApiPublicConfig> GetPublicConfigAsync(CancellationToken cancellationToken = default)
    {
        // The request is passed as a delegate so that SendAsync starts it inside its try block and
        // translates its exceptions, and the using disposes the response once the body has been
        // read.
        using var response = await SendAsync(() => _httpClient.GetAsync("api/v1/config", cancellationToken), cancellationToken);
        var dto = await ReadRequiredJsonAsync<ApiPublicConfigResponse>(response, cancellationToken);
        // CachedAtUtc records the moment this client received the configuration.
        return new ApiPublicConfig(
            dto.ConfigVersion,
            dto.FormulaVersion,
            InvariantDecimal.ParsePositiveInput(dto.MaximumInput, "maximumInput"),
            dto.MaximumFractionDigits,
            dto.SupportedLocales,
            dto.MinimumDesktopVersion,
            dto.MinimumWebBuild,
            DateTimeOffset.UtcNow);
    }

    /// <inheritdoc />
    public async Task<ConversionResult> ConvertAsync(
        ConversionRequest request,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(request);
        var apiRequest = new ApiConversionRequest(
            ToApiDirection(request.Direction),
            InvariantDecimal.Format(request.Amount),
            InvariantDecimal.Format(request.TareEdPer100Kc),
            ZenrevikRules.FormulaVersion);

        using var response = await SendAsync(
            () => _httpClient.PostAsJsonAsync("api/v1/conversions", apiRequest, JsonOptions, cancellationToken),
            cancellationToken);
        var dto = await ReadRequiredJsonAsync<ApiConversionResponse>(response, cancellationToken);

        // An ordinal mismatch is raised as ZenrevikApiException, which HybridConversionService
        // treats like any other API failure by falling back to its local engine.
        if (!string.Equals(dto.FormulaVersion, ZenrevikRules.FormulaVersion, StringComparison.Ordinal))
        {
            throw new ZenrevikApiException("The Zenrevik API uses an incompatible formula version.");
        }

        // The input amounts must be positive, but the result amount is only parsed as an invariant
        // decimal.
        return new ConversionResult(
            ParseDirection(dto.Direction),
            InvariantDecimal.ParsePositiveInput(dto.InputAmount, "inputAmount"),
            InvariantDecimal.ParsePositiveInput(dto.TareEdPer100Kc, "tareEdPer100Kc"),
            decimal.Parse(dto.ResultAmount, System.Globalization.CultureInfo.InvariantCulture),
            dto.ResultUnit,
            dto.FormulaVersion,
            dto.RoundedFractionDigits);
    }

    private static async Task<HttpResponseMessage> SendAsync(
        Func<Task<HttpResponseMessage>> send,
        CancellationToken cancellationToken)
    {
        try
        {
            var response = await send();
            if (response.IsSuccessStatusCode)
            {
                return response;
            }

            // The body is read before disposal. The message uses Detail if present, then Title,
            // and otherwise a generic text, for example "The Zenrevik API returned HTTP 503." for
            // status 503.
            var problem = await TryReadProblemAsync(response, cancellationToken);
            var message = problem?.Detail
                ?? problem?.Title
                ?? $"The Zenrevik API returned HTTP {(int)response.StatusCode}.";
            // On failure the response is not returned to the caller, so it is disposed here.
            response.Dispose();
            throw new ZenrevikApiException(message, (int)response.StatusCode, problem?.CorrelationId);
        }
        catch (ZenrevikApiException)
        {
            // Exceptions that are already translated pass through unchanged.
            throw;
        }
        catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
        {
            // If the caller's token was cancelled, the OperationCanceledException propagates
            // unchanged; any other cancellation, such as an HttpClient timeout, is reported as a
            // timeout.
            throw new ZenrevikApiException("The Zenrevik API request timed out.");
        }
        catch (HttpRequestException exception)
        {
            // Connection-level failures keep the original exception as the inner exception.
            throw new ZenrevikApiException("The Zenrevik API is currently unavailable.", innerException: exception);
        }
    }

    private static async Task<T> ReadRequiredJsonAsync<T>(
        HttpResponseMessage response,
        CancellationToken cancellationToken)
    {
        try
        {
            var value = await response.Content.ReadFromJsonAsync<T>(JsonOptions, cancellationToken);
            // A JSON body of literal null deserializes to null and is reported as an empty
            // response.
            return value ?? throw new ZenrevikApiException("The Zenrevik API returned an empty response.");
        }
        catch (JsonException exception)
        {
            throw new ZenrevikApiException("The Zenrevik API returned an invalid response.", innerException: exception);
        }
    }

    private static async Task<ApiProblemDetails?> TryReadProblemAsync(
        HttpResponseMessage response,
        CancellationToken cancellationToken)
    {
        try
        {
            return await response.Content.ReadFromJsonAsync<ApiProblemDetails>(JsonOptions, cancellationToken);
        }
        catch (JsonException)
        {
            // A malformed problem body yields null, so the generic status message is used.
            return null;
        }
    }

    /// <summary>
    /// An undefined enum value is a caller error, so it throws ArgumentOutOfRangeException instead
    /// of an API exception that would trigger the fallback.
    /// </summary>
    private static string ToApiDirection(ConversionDirection direction) => direction switch
    {
        ConversionDirection.EdToKc => "ed-to-kc",
        ConversionDirection.KcToEd => "kc-to-ed",
        _ => throw new ArgumentOutOfRangeException(nameof(direction)),
    };

    /// <summary>
    /// An unrecognised token is treated as an API failure.
    /// </summary>
    private static ConversionDirection ParseDirection(string direction) => direction switch
    {
        "ed-to-kc" => ConversionDirection.EdToKc,
        "kc-to-ed" => ConversionDirection.KcToEd,
        _ => throw new ZenrevikApiException("The Zenrevik API returned an unknown conversion direction."),
    };
}
