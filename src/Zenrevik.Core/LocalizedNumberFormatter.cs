/*
 * Formats a decimal for display in a supported locale with grouping and at most two fraction
 * digits, dropping trailing zeros, so en-US 1234.50 gives "1,234.5".
 */
namespace Zenrevik.Core;

public static class LocalizedNumberFormatter
{
    public static string Format(decimal value, string locale)
    {
        if (!ZenrevikRules.SupportedLocales.Contains(locale, StringComparer.OrdinalIgnoreCase))
        {
            throw new ArgumentException("The locale must be either 'pt-BR' or 'en-US'.", nameof(locale));
        }

        var culture = System.Globalization.CultureInfo.GetCultureInfo(locale);
        return value.ToString("#,0.##", culture);
    }
}
