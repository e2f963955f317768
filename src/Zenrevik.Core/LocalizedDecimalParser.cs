/*
 * Parses a positive decimal typed in pt-BR or en-US style, allowing that culture's group
 * separators only where they fall in the right places, then applies the same range and two-digit
 * checks as invariant input.
 */
using System.Globalization;

namespace Zenrevik.Core;

public static class LocalizedDecimalParser
{
    public static decimal ParsePositiveInput(string value, string locale, string field)
    {
        // The comparison ignores case, so "EN-us" is also accepted and passed on to
        // GetCultureInfo.
        if (!ZenrevikRules.SupportedLocales.Contains(locale, StringComparer.OrdinalIgnoreCase))
        {
            throw new ArgumentException("The locale must be either 'pt-BR' or 'en-US'.", nameof(locale));
        }

        if (string.IsNullOrWhiteSpace(value))
        {
            throw Invalid(field);
        }

        var culture = CultureInfo.GetCultureInfo(locale);
        if (!decimal.TryParse(
            value.Trim(),
            NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands,
            culture,
            out var result))
        {
            throw Invalid(field);
        }

        // Group separators count only where they group thousands, so "1,5" in en-US is not 15.
        var integerPart = value.Trim().Split(culture.NumberFormat.NumberDecimalSeparator)[0];
        // The integer part must equal the parsed value reformatted with grouping. In pt-BR,
        // "1.234,5" has the integer part "1.234" and passes, while "12.34,5" reformats to "1.234"
        // and fails. Text with no group separator skips this check.
        if (integerPart.Contains(culture.NumberFormat.NumberGroupSeparator) &&
            integerPart != decimal.Truncate(result).ToString("#,0", culture))
        {
            throw Invalid(field);
        }

        InvariantDecimal.ValidatePositiveInput(result, field);
        return result;
    }

    private static ConversionException Invalid(string field) => new(
        ConversionErrorCode.InvalidDecimal,
        "Use a valid number with no more than two decimal places.",
        field);
}
