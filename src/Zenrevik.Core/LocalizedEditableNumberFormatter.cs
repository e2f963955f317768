/*
 * Reformats partially typed number text for an edit box in a supported locale while keeping the
 * caret beside the same typed character. Format scans the input once, keeping ASCII digits and the
 * first decimal separator and counting the kept characters before the caret. It then strips
 * leading zeros, limits the integer part to the digits of ZenrevikRules.MaximumInput and inserts
 * group separators. Finally FindCaret turns that count back into an index in the new text.
 */
using System.Text;

namespace Zenrevik.Core;

/// <summary>
/// CaretIndex always lies between 0 and Text.Length inclusive.
/// </summary>
public readonly record struct EditableNumberFormatResult(string Text, int CaretIndex);

public static class LocalizedEditableNumberFormatter
{
    public static EditableNumberFormatResult Format(string value, string locale, int caretIndex)
    {
        if (!ZenrevikRules.SupportedLocales.Contains(locale, StringComparer.OrdinalIgnoreCase))
        {
            throw new ArgumentException("The locale must be either 'pt-BR' or 'en-US'.", nameof(locale));
        }

        var input = value ?? string.Empty;
        if (input.Length == 0)
        {
            return new EditableNumberFormatResult(string.Empty, 0);
        }

        var culture = System.Globalization.CultureInfo.GetCultureInfo(locale);
        // Only the first character of the culture's decimal separator is matched against typed
        // characters.
        var decimalSeparator = culture.NumberFormat.NumberDecimalSeparator[0];
        var groupSeparator = culture.NumberFormat.NumberGroupSeparator;
        // Clamping makes an out-of-range caret count as the start or the end instead of failing.
        var normalizedCaret = Math.Clamp(caretIndex, 0, input.Length);
        var integerDigits = new StringBuilder();
        var fractionDigits = new StringBuilder();
        var hasDecimalSeparator = false;
        // Counts kept characters before the caret, leaving out group separators and dropped
        // characters, so the count still holds after regrouping.
        var logicalCaret = 0;

        for (var index = 0; index < input.Length; index++)
        {
            var character = input[index];
            var shouldIncreaseCaret = false;

            if (char.IsAsciiDigit(character))
            {
                if (hasDecimalSeparator)
                {
                    // Fraction digits past ZenrevikRules.MaximumFractionDigits are discarded and
                    // do not move the caret.
                    if (fractionDigits.Length < ZenrevikRules.MaximumFractionDigits)
                    {
                        fractionDigits.Append(character);
                        shouldIncreaseCaret = true;
                    }
                }
                else
                {
                    integerDigits.Append(character);
                    shouldIncreaseCaret = true;
                }
            }
            else if (character == decimalSeparator && !hasDecimalSeparator)
            {
                // A second separator is discarded, like a typed group separator or any other
                // non-digit.
                hasDecimalSeparator = true;
                shouldIncreaseCaret = true;
            }

            if (shouldIncreaseCaret && index < normalizedCaret)
            {
                logicalCaret++;
            }
        }

        // Input with no digits and no separator, such as "abc", formats to empty text.
        if (integerDigits.Length == 0 && !hasDecimalSeparator)
        {
            return new EditableNumberFormatResult(string.Empty, 0);
        }

        // A lone separator gets a zero integer part, so en-US "." becomes "0.".
        var normalizedInteger = integerDigits.Length == 0
            ? "0"
            : integerDigits.ToString().TrimStart('0');

        if (normalizedInteger.Length == 0)
        {
            normalizedInteger = "0";
        }

        // Leading zeros dropped before the caret no longer count in it.
        logicalCaret -= Math.Min(Math.Max(integerDigits.Length - normalizedInteger.Length, 0), logicalCaret);

        // Comparing length first and then ordinally orders these digit strings numerically,
        // because neither has leading zeros.
        var upperLimitDigits = ZenrevikRules.MaximumInput
            .ToString("0", System.Globalization.CultureInfo.InvariantCulture);

        var exceededMaximumIntegerLength = normalizedInteger.Length > upperLimitDigits.Length ||
            (normalizedInteger.Length == upperLimitDigits.Length &&
             string.CompareOrdinal(normalizedInteger, upperLimitDigits) > 0);

        // At exactly the maximum any fraction would exceed it, so the separator and fraction are
        // dropped, as they are when the integer part is clamped.
        if (exceededMaximumIntegerLength || normalizedInteger == upperLimitDigits && hasDecimalSeparator)
        {
            normalizedInteger = upperLimitDigits;
            hasDecimalSeparator = false;
            fractionDigits.Clear();
        }

        var formattedInteger = AddGroupSeparators(normalizedInteger, groupSeparator);
        var formattedValue = hasDecimalSeparator ? $"{formattedInteger}{decimalSeparator}{fractionDigits}" : formattedInteger;
        // After clamping the caret goes to the end. Example: en-US "12345" with caret 3 gives
        // "12,345" with caret 4, just after "12,3".
        var formattedCaret = normalizedCaret >= input.Length || exceededMaximumIntegerLength
            ? formattedValue.Length
            : FindCaret(formattedValue, decimalSeparator, logicalCaret);

        return new EditableNumberFormatResult(formattedValue, formattedCaret);
    }

    /// <summary>
    /// Groups from the right in threes, so "1234567" with "," becomes "1,234,567".
    /// </summary>
    private static string AddGroupSeparators(string digits, string separator)
    {
        if (digits.Length <= 3)
        {
            return digits;
        }

        var result = new StringBuilder(digits.Length + (digits.Length / 3));
        // A zero remainder means the leftmost group is full, so "123456" becomes "123,456".
        var firstGroupLength = digits.Length % 3;
        if (firstGroupLength == 0)
        {
            firstGroupLength = 3;
        }

        result.Append(digits.AsSpan(0, firstGroupLength));
        for (var index = firstGroupLength; index < digits.Length; index += 3)
        {
            result.Append(separator);
            result.Append(digits.AsSpan(index, 3));
        }

        return result.ToString();
    }

    /// <summary>
    /// Returns the index just past the logicalCaret-th digit or decimal separator, skipping group
    /// separators, or the end when fewer exist.
    /// </summary>
    private static int FindCaret(string formatted, char decimalSeparator, int logicalCaret)
    {
        if (logicalCaret <= 0)
        {
            return 0;
        }

        var seen = 0;
        for (var index = 0; index < formatted.Length; index++)
        {
            var character = formatted[index];
            if (!char.IsAsciiDigit(character) && character != decimalSeparator)
            {
                continue;
            }

            seen++;
            if (seen >= logicalCaret)
            {
                return index + 1;
            }
        }

        return formatted.Length;
    }
}
