/*
 * Runs ZenrevikHttpApiClient, HybridConversionService and PublicConfigProvider against
 * ServiceHandler, which answers each request from a delegate and counts its calls, so no network
 * is used. ConfigJson and ConversionJson supply well-formed service answers, and single tests
 * replace or distort them to drive faults, timeouts and fallback. The config-cache tests write
 * under a temporary folder that belongs to the test-class instance and is deleted in Dispose.
 * xUnit builds a new instance for each test, so no test sees another test's cache file.
 */
using System.Globalization;
using System.Net;
using Zenrevik.ApiClient;
using Zenrevik.Core;

namespace Zenrevik.Tests;

public sealed class ApiClientTests : IDisposable
{
    private const string ConfigJson = """
        {"configVersion":"cfg-7","formulaVersion":"ed-kc-v1","maximumInput":"1000000000000","maximumFractionDigits":2,
         "supportedLocales":["pt-BR","en-US"],"minimumDesktopVersion":"1.2.0","minimumWebBuild":"2026.11"}
        """;

    /// <summary>
    /// 1234.5 ED at 50 ED per 100 KC gives 1234.5 / 50 * 100 = 2469 KC. This matches resultAmount
    /// in ConversionJson, so online and local results can be checked against the same number.
    /// </summary>
    private static readonly ConversionRequest Request = new(ConversionDirection.EdToKc, 1234.5m, 50m);

    private readonly string _folder = Path.Combine(Path.GetTempPath(), "zenrevik-tests-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        // The check is needed because most tests never create the folder, and one test deletes it
        // partway through.
        if (Directory.Exists(_folder))
        {
            Directory.Delete(_folder, recursive: true);
        }
    }

    /// <summary>
    /// With $$, single braces stay literal JSON and only {{ }} interpolates. The parameters let the
    /// fault theory put in an unknown direction or another formula version.
    /// </summary>
    private static string ConversionJson(string direction = "ed-to-kc", string formulaVersion = "ed-kc-v1") =>
        $$"""
        {"direction":"{{direction}}","inputAmount":"1234.5","tareEdPer100Kc":"50","resultAmount":"2469",
         "resultUnit":"KC","formulaVersion":"{{formulaVersion}}","roundedFractionDigits":2}
        """;

    /// <summary>
    /// Each call returns a new cache over the same file, so a later provider reads what an earlier
    /// one wrote.
    /// </summary>
    private PublicConfigCache Cache() => new(Path.Combine(_folder, "public-config.json"));

    [Fact]
    public async Task FetchesThePublicConfiguration()
    {
        // Only GET /api/v1/config gets the configuration and anything else gets 404, so the test
        // also pins the method and path the client uses.
        var handler = new ServiceHandler((request, _) =>
            request.Method == HttpMethod.Get && request.RequestUri!.AbsolutePath == "/api/v1/config" ? (HttpStatusCode.OK, ConfigJson) : (HttpStatusCode.NotFound, "{}"));

        var config = await handler.Client().GetPublicConfigAsync();

        Assert.Equal(("cfg-7", "ed-kc-v1", 1_000_000_000_000m, 2), (config.ConfigVersion, config.FormulaVersion, config.MaximumInput, config.MaximumFractionDigits));
        Assert.Equal(["pt-BR", "en-US"], config.SupportedLocales);
        Assert.Equal(("1.2.0", "2026.11"), (config.MinimumDesktopVersion, config.MinimumWebBuild));
    }

    [Fact]
    public async Task ConvertsThroughTheServiceWithInvariantStrings()
    {
        string? sent = null;
        var handler = new ServiceHandler((request, body) =>
        {
            // The request line and body are captured here and checked after the culture is
            // restored.
            sent = $"{request.Method} {request.RequestUri!.AbsolutePath} {body}";
            return (HttpStatusCode.OK, ConversionJson());
        });
        var previous = CultureInfo.CurrentCulture;
        // pt-BR uses a comma as its decimal separator. The expected body "1234.5" and the parsed
        // result therefore show that the client ignores the current culture both when writing and
        // when reading amounts.
        CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("pt-BR");
        try
        {
            var result = await handler.Client().ConvertAsync(Request);

            Assert.Equal(new ConversionResult(ConversionDirection.EdToKc, 1234.5m, 50m, 2469m, "KC", "ed-kc-v1", 2), result);
        }
        finally
        {
            // The culture is restored in finally so that a failed assertion cannot leak pt-BR into
            // later tests on this thread.
            CultureInfo.CurrentCulture = previous;
        }

        Assert.Equal(
            """POST /api/v1/conversions {"direction":"ed-to-kc","amount":"1234.5","tareEdPer100Kc":"50","clientFormulaVersion":"ed-kc-v1"}""",
            sent);
    }

    /// <summary>
    /// In order, the cases expect: a problem body's detail and correlation id; its title when no
    /// detail is given; a generic HTTP-status message for a non-JSON error; and a thrown exception
    /// with no status for a 200 body that is invalid, JSON null, or valid but carrying an unknown
    /// direction or a different formula version.
    /// </summary>
    [Theory]
    [InlineData(400, """{"title":"Invalid input","detail":"The amount is invalid.","status":400,"correlationId":"c-1"}""", "The amount is invalid.", 400, "c-1")]
    [InlineData(503, """{"title":"Maintenance"}""", "Maintenance", 503, null)]
    [InlineData(500, "oops", "The Zenrevik API returned HTTP 500.", 500, null)]
    [InlineData(200, "not json", "The Zenrevik API returned an invalid response.", null, null)]
    [InlineData(200, "null", "The Zenrevik API returned an empty response.", null, null)]
    [InlineData(200, "sideways", "The Zenrevik API returned an unknown conversion direction.", null, null)]
    [InlineData(200, "ed-kc-v2", "The Zenrevik API uses an incompatible formula version.", null, null)]
    public async Task ServiceFaultsBecomeApiExceptions(int status, string body, string message, int? statusCode, string? correlationId)
    {
        // InlineData can only hold constants, so marker words are swapped here for the full
        // conversion JSON.
        body = body switch
        {
            "sideways" => ConversionJson(direction: body),
            "ed-kc-v2" => ConversionJson(formulaVersion: body),
            _ => body,
        };

        var exception = await Assert.ThrowsAsync<ZenrevikApiException>(
            () => ServiceHandler.Json((HttpStatusCode)status, body).Client().ConvertAsync(Request));

        Assert.Equal((message, statusCode, correlationId), (exception.Message, exception.StatusCode, exception.CorrelationId));
    }

    [Fact]
    public async Task UnreachableOrSlowServiceBecomesApiExceptionButCallerCancellationPropagates()
    {
        // Unreachable makes the handler throw HttpRequestException, which the client is expected
        // to report with a null status code.
        var unreachable = await Assert.ThrowsAsync<ZenrevikApiException>(() => ServiceHandler.Unreachable().Client().ConvertAsync(Request));
        Assert.Equal(("The Zenrevik API is currently unavailable.", (int?)null), (unreachable.Message, unreachable.StatusCode));

        var slow = new ServiceHandler((_, _) => (HttpStatusCode.OK, ConfigJson)) { Delay = TimeSpan.FromSeconds(10) };
        // The 100 ms HttpClient timeout fires long before the 10 s delay ends. The client must
        // report this as a timeout rather than as a cancellation.
        var timeout = await Assert.ThrowsAsync<ZenrevikApiException>(() => slow.Client(TimeSpan.FromMilliseconds(100)).GetPublicConfigAsync());
        Assert.Equal("The Zenrevik API request timed out.", timeout.Message);

        using var cancellation = new CancellationTokenSource(TimeSpan.FromMilliseconds(100));
        // The client keeps its 5 s timeout, so here it is the caller's token that cancels after
        // 100 ms, and that must surface as OperationCanceledException.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => slow.Client().GetPublicConfigAsync(cancellation.Token));
    }

    [Fact]
    public async Task ConvertsOnlineAndFallsBackToTheLocalEngine()
    {
        var handler = ServiceHandler.Json(HttpStatusCode.OK, ConversionJson());
        var service = new HybridConversionService(handler.Client());

        var online = await service.ConvertAsync(Request);
        // Answering with null on the same handler makes the second call on the same service fail
        // as unreachable, which forces the local engine.
        handler.Answer = (_, _) => null;
        var offline = await service.ConvertAsync(Request);

        Assert.Equal((ConversionSource.Online, (string?)null, 2469m), (online.Source, online.FallbackReason, online.Conversion.ResultAmount));
        Assert.Equal((ConversionSource.Offline, "The Zenrevik API is currently unavailable.", 2469m), (offline.Source, offline.FallbackReason, offline.Conversion.ResultAmount));
    }

    [Fact]
    public async Task FallbackStartsACooldownWhileLocalModeNeverCallsTheApi()
    {
        var handler = ServiceHandler.Json(HttpStatusCode.InternalServerError, "{}");
        var service = new HybridConversionService(handler.Client(), offlineCooldown: TimeSpan.FromMinutes(5));
        await service.ConvertAsync(Request);
        // The first call got a 500 and started a five-minute cooldown. This second call never
        // reaches the handler, so Calls stays at 1.
        var cooling = await service.ConvertAsync(Request);
        Assert.Equal((ConversionSource.Offline, "The API retry cooldown is active.", 1), (cooling.Source, cooling.FallbackReason, handler.Calls));

        var retrying = new HybridConversionService(handler.Client(), offlineCooldown: TimeSpan.Zero);
        await retrying.ConvertAsync(Request);
        handler.Answer = (_, _) => (HttpStatusCode.OK, ConversionJson());
        Assert.Equal(ConversionSource.Online, (await retrying.ConvertAsync(Request)).Source);

        var local = new HybridConversionService(handler.Client(), preferLocal: true);
        var result = await local.ConvertAsync(Request);
        // Calls is still 3 from the two earlier services, which shows that preferLocal never sends
        // a request.
        Assert.Equal((ConversionSource.Offline, "Local conversion mode is active.", 2469m, 3), (result.Source, result.FallbackReason, result.Conversion.ResultAmount, handler.Calls));
    }

    [Fact]
    public async Task ResolvesConfigurationOnlineThenFromCacheThenBuiltIn()
    {
        var online = await new PublicConfigProvider(ServiceHandler.Json(HttpStatusCode.OK, ConfigJson).Client(), Cache()).ResolveAsync();
        var cached = await new PublicConfigProvider(ServiceHandler.Unreachable().Client(), Cache()).ResolveAsync();
        // Deleting the folder removes the cache that the first provider wrote, so the third
        // provider has only the built-in configuration left.
        Directory.Delete(_folder, recursive: true);
        var builtIn = await new PublicConfigProvider(ServiceHandler.Unreachable().Client(), Cache()).ResolveAsync();

        Assert.Equal((PublicConfigSource.Online, "cfg-7"), (online.Source, online.Config.ConfigVersion));
        Assert.Equal((PublicConfigSource.Cache, "cfg-7", 1_000_000_000_000m), (cached.Source, cached.Config.ConfigVersion, cached.Config.MaximumInput));
        Assert.Equal(["pt-BR", "en-US"], cached.Config.SupportedLocales);
        Assert.Equal((PublicConfigSource.BuiltIn, "built-in", ZenrevikRules.MaximumInput), (builtIn.Source, builtIn.Config.ConfigVersion, builtIn.Config.MaximumInput));
    }

    [Fact]
    public async Task UnreadableCacheGivesBuiltInAndUnwritableCacheStillResolvesOnline()
    {
        Directory.CreateDirectory(_folder);
        await File.WriteAllTextAsync(Path.Combine(_folder, "public-config.json"), "{ broken");
        // A cache file that cannot be parsed must not throw. Together with the 503 answer, it
        // leaves the built-in configuration.
        var corrupt = await new PublicConfigProvider(ServiceHandler.Json(HttpStatusCode.ServiceUnavailable, "{}").Client(), Cache()).ResolveAsync();
        Assert.Equal(PublicConfigSource.BuiltIn, corrupt.Source);

        // The path lies under an existing file, so writing the cache must fail, yet the freshly
        // fetched configuration must still be returned.
        var underAFile = new PublicConfigCache(Path.Combine(_folder, "public-config.json", "nested.json"));
        var online = await new PublicConfigProvider(ServiceHandler.Json(HttpStatusCode.OK, ConfigJson).Client(), underAFile).ResolveAsync();
        Assert.Equal(PublicConfigSource.Online, online.Source);
    }
}
