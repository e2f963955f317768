/*
 * Parses and validates culture-invariant decimal input: text must match a strict pattern before it
 * is parsed, and every value must lie above zero and at most MaximumInput, with no more than two
 * fraction digits; Format writes values back with the same invariant dot.
 */
using System.Globalization;
using System.Text.RegularExpressions;

namespace Zenrevik.Core;

public static partial class InvariantDecimal
{
    /// <summary>
    /// Accepts 0 or a number with no leading zero, plus an optional dot followed by one or two
    /// digits, as in "12.5"; it rejects "012", "-1", "1,000" and "1.". Zero passes here and is then
    /// rejected by the range check.
    /// </summary>
    [GeneratedRegex(@"^(?:0|[1-9][0-9]*)(?:\.[0-9]{1,2})?$", RegexOptions.CultureInvariant)]
    private static partial Regex DecimalInputPattern();

    public static decimal ParsePositiveInput(string value, string field)
    {
        if (string.IsNullOrWhiteSpace(value) || !DecimalInputPattern().IsMatch(value))
        {
            throw new ConversionException(ConversionErrorCode.InvalidDecimal, "Use a positive invariant decimal with no more than two fraction digits.", field);
        }

        if (!decimal.TryParse(value, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out var result))
        {
            throw new ConversionException(ConversionErrorCode.InvalidDecimal, "The decimal value could not be parsed.", field);
        }

        ValidatePositiveInput(result, field);
        return result;
    }

    public static void ValidatePositiveInput(decimal value, string field)
    {
        if (value <= 0m || value > ZenrevikRules.MaximumInput)
        {
            throw new ConversionException(ConversionErrorCode.ValueOutOfRange, $"The value must be greater than zero and at most {Format(ZenrevikRules.MaximumInput)}.", field);
        }

        // A value with extra digits changes when rounded, so 1.005 becomes 1.01 and is rejected;
        // 1.50 compares equal to its rounded form and passes.
        if (decimal.Round(value, ZenrevikRules.MaximumFractionDigits, MidpointRounding.AwayFromZero) != value)
        {
            throw new ConversionException(ConversionErrorCode.InvalidDecimal, $"The value can have no more than {ZenrevikRules.MaximumFractionDigits} fraction digits.", field);
        }
    }

    /// <summary>
    /// Drops trailing zeros and writes no group separators, so 2.50 becomes "2.5" and 1000.00
    /// becomes "1000".
    /// </summary>
    public static string Format(decimal value) => value.ToString("0.##", CultureInfo.InvariantCulture);
}
