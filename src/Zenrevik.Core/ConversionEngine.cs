/*
 * Converts an amount between ED and KC using a tare given as ED per 100 KC: both inputs are
 * validated first, the direction picks the formula, and the rounded result is returned with its
 * unit and formula version.
 */
namespace Zenrevik.Core;

public sealed class ConversionEngine
{
    public ConversionResult Convert(ConversionRequest request)
    {
        ArgumentNullException.ThrowIfNull(request);
        InvariantDecimal.ValidatePositiveInput(request.Amount, nameof(request.Amount));
        InvariantDecimal.ValidatePositiveInput(request.TareEdPer100Kc, nameof(request.TareEdPer100Kc));

        // For example, 50 ED at a tare of 25 gives 50 / 25 * 100 = 200 KC, and 200 KC at the same
        // tare gives 200 / 100 * 25 = 50 ED.
        var result = request.Direction switch
        {
            ConversionDirection.EdToKc => request.Amount / request.TareEdPer100Kc * 100m,
            ConversionDirection.KcToEd => request.Amount / 100m * request.TareEdPer100Kc,
            _ => throw new ConversionException(ConversionErrorCode.InvalidDirection, "The conversion direction is not supported.", nameof(request.Direction))
        };
        // Midpoints round away from zero, so 0.125 becomes 0.13.
        result = decimal.Round(result, ZenrevikRules.MaximumFractionDigits, MidpointRounding.AwayFromZero);
        return new ConversionResult(request.Direction, request.Amount, request.TareEdPer100Kc, result, request.Direction == ConversionDirection.EdToKc ? "KC" : "ED", ZenrevikRules.FormulaVersion, ZenrevikRules.MaximumFractionDigits);
    }
}
