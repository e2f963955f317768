// Stand-in for the conversion API service that ZenrevikHttpApiClient calls; the real service is not
// in this repository. It serves only the two endpoints the client uses, computing with the Core
// rules and engine, and listens where --urls says.
using Zenrevik.ApiClient;
using Zenrevik.Core;

var app = WebApplication.CreateBuilder(args).Build();

app.MapGet("/api/v1/config", () => new ApiPublicConfigResponse(
    "stub-1",
    ZenrevikRules.FormulaVersion,
    InvariantDecimal.Format(ZenrevikRules.MaximumInput),
    ZenrevikRules.MaximumFractionDigits,
    ZenrevikRules.SupportedLocales,
    "1.0.0",
    "1"));

app.MapPost("/api/v1/conversions", (ApiConversionRequest body) =>
{
    try
    {
        var direction = body.Direction switch
        {
            "ed-to-kc" => ConversionDirection.EdToKc,
            "kc-to-ed" => ConversionDirection.KcToEd,
            _ => throw new ConversionException(ConversionErrorCode.InvalidDirection, "The conversion direction is not supported.", "direction"),
        };
        var result = new ConversionEngine().Convert(new ConversionRequest(
            direction,
            InvariantDecimal.ParsePositiveInput(body.Amount, "amount"),
            InvariantDecimal.ParsePositiveInput(body.TareEdPer100Kc, "tareEdPer100Kc")));
        return Results.Ok(new ApiConversionResponse(
            body.Direction,
            InvariantDecimal.Format(result.InputAmount),
            InvariantDecimal.Format(result.TareEdPer100Kc),
            InvariantDecimal.Format(result.ResultAmount),
            result.ResultUnit,
            result.FormulaVersion,
            result.RoundedFractionDigits));
    }
    catch (ConversionException exception)
    {
        return Results.Json(
            new ApiProblemDetails("The conversion request is invalid.", exception.Message, 400, Guid.NewGuid().ToString("N")),
            statusCode: 400,
            contentType: "application/problem+json");
    }
});

app.Run();
