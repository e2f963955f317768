/*
 * Checks the Core pieces that need no I/O: ConversionEngine arithmetic, rounding and validation,
 * and the strict invariant decimal format. It also checks locale-aware parsing and formatting for
 * pt-BR and en-US, the caret mapping of the editable formatter, and the KC voucher rules. Every
 * test builds its own engine or calls static helpers, so no state is shared between tests.
 */
using Zenrevik.Core;

namespace Zenrevik.Tests;

public class CoreTests
{
    [Fact]
    public void ConvertsBothDirectionsLocally()
    {
        var engine = new ConversionEngine();

        // 250 ED at 50 ED per 100 KC gives 250 / 50 * 100 = 500 KC, and the reverse call gives 500
        // * 50 / 100 = 250 ED.
        var kc = engine.Convert(new ConversionRequest(ConversionDirection.EdToKc, 250m, 50m));
        var ed = engine.Convert(new ConversionRequest(ConversionDirection.KcToEd, 500m, 50m));

        Assert.Equal((500m, "KC", "ed-kc-v1", 2), (kc.ResultAmount, kc.ResultUnit, kc.FormulaVersion, kc.RoundedFractionDigits));
        Assert.Equal((250m, "ED"), (ed.ResultAmount, ed.ResultUnit));
    }

    [Fact]
    public void RoundsResultToTwoPlacesHalfAwayFromZero()
    {
        // 1 KC * 0.5 / 100 = 0.005 ED, which rounds half away from zero to 0.01. Rounding half to
        // even would give 0.00.
        var result = new ConversionEngine().Convert(new ConversionRequest(ConversionDirection.KcToEd, 1m, 0.5m));

        Assert.Equal(0.01m, result.ResultAmount);
    }

    /// <summary>
    /// InlineData cannot hold decimals, so doubles are cast at the call. The cases are a zero
    /// amount, a rate with three fraction digits, and the undefined enum value 9. Here the expected
    /// field names are PascalCase, unlike the names passed to the parsers.
    /// </summary>
    [Theory]
    [InlineData(ConversionDirection.EdToKc, 0, 50, ConversionErrorCode.ValueOutOfRange, "Amount")]
    [InlineData(ConversionDirection.EdToKc, 10, 0.001, ConversionErrorCode.InvalidDecimal, "TareEdPer100Kc")]
    [InlineData((ConversionDirection)9, 10, 50, ConversionErrorCode.InvalidDirection, "Direction")]
    public void RejectsInvalidRequests(ConversionDirection direction, double amount, double rate, ConversionErrorCode code, string field)
    {
        var exception = Assert.Throws<ConversionException>(
            () => new ConversionEngine().Convert(new ConversionRequest(direction, (decimal)amount, (decimal)rate)));

        Assert.Equal((code, field), (exception.Code, exception.Field));
    }

    [Fact]
    public void ReadsAndWritesInvariantDecimals()
    {
        // A trailing zero is accepted on input and dropped on output, and the maximum itself
        // parses, so the upper bound is inclusive.
        Assert.Equal(1234.5m, InvariantDecimal.ParsePositiveInput("1234.50", "amount"));
        Assert.Equal("1234.5", InvariantDecimal.Format(1234.50m));
        Assert.Equal(ZenrevikRules.MaximumInput, InvariantDecimal.ParsePositiveInput("1000000000000", "amount"));
    }

    /// <summary>
    /// Malformed text (empty, signed, grouped, with a leading zero, or with more than two decimals)
    /// is InvalidDecimal. Well-formed text that is zero or above the maximum is ValueOutOfRange.
    /// </summary>
    [Theory]
    [InlineData("", ConversionErrorCode.InvalidDecimal)]
    [InlineData("-1", ConversionErrorCode.InvalidDecimal)]
    [InlineData("1,000", ConversionErrorCode.InvalidDecimal)]
    [InlineData("01", ConversionErrorCode.InvalidDecimal)]
    [InlineData("1.234", ConversionErrorCode.InvalidDecimal)]
    [InlineData("0.00", ConversionErrorCode.ValueOutOfRange)]
    [InlineData("1000000000000.01", ConversionErrorCode.ValueOutOfRange)]
    public void InvariantInputRejectsPatternAndRangeFaults(string text, ConversionErrorCode code)
    {
        var exception = Assert.Throws<ConversionException>(() => InvariantDecimal.ParsePositiveInput(text, "amount"));

        Assert.Equal((code, "amount"), (exception.Code, exception.Field));
    }

    /// <summary>
    /// The last case expects surrounding spaces to be trimmed, a lower-case locale name to be
    /// accepted and grouping to be optional.
    /// </summary>
    [Theory]
    [InlineData("1.234,56", "pt-BR")]
    [InlineData("1,234.56", "en-US")]
    [InlineData(" 1234,56 ", "pt-br")]
    public void ParsesLocalizedNumbers(string text, string locale)
    {
        Assert.Equal(1234.56m, LocalizedDecimalParser.ParsePositiveInput(text, locale, "amount"));
    }

    /// <summary>
    /// "1,234" in pt-BR reads as three fraction digits, so it is rejected. In en-US the comma in
    /// "1,5" is a misplaced group separator.
    /// </summary>
    [Theory]
    [InlineData("", "en-US", ConversionErrorCode.InvalidDecimal)]
    [InlineData("-5", "en-US", ConversionErrorCode.InvalidDecimal)]
    [InlineData("1,234", "pt-BR", ConversionErrorCode.InvalidDecimal)]
    [InlineData("1,5", "en-US", ConversionErrorCode.InvalidDecimal)]
    [InlineData("0", "pt-BR", ConversionErrorCode.ValueOutOfRange)]
    public void LocalizedParserRejectsBadText(string text, string locale, ConversionErrorCode code)
    {
        var exception = Assert.Throws<ConversionException>(() => LocalizedDecimalParser.ParsePositiveInput(text, locale, "amount"));

        Assert.Equal((code, "amount"), (exception.Code, exception.Field));
    }

    [Fact]
    public void UnsupportedLocaleIsAnArgumentException()
    {
        // An unsupported locale is treated as a caller error (ArgumentException), not as bad user
        // input (ConversionException).
        Assert.Throws<ArgumentException>(() => LocalizedDecimalParser.ParsePositiveInput("1", "fr-FR", "amount"));
        Assert.Throws<ArgumentException>(() => LocalizedNumberFormatter.Format(1m, "fr-FR"));
        Assert.Throws<ArgumentException>(() => LocalizedEditableNumberFormatter.Format("1", "fr-FR", 1));
    }

    [Theory]
    [InlineData(1234567.5, "pt-BR", "1.234.567,5")]
    [InlineData(1234567.5, "en-US", "1,234,567.5")]
    [InlineData(2.50, "en-US", "2.5")]
    public void FormatsLocalizedNumbers(double value, string locale, string expected)
    {
        Assert.Equal(expected, LocalizedNumberFormatter.Format((decimal)value, locale));
    }

    [Fact]
    public void ReformatsAnAmountFieldWhileTyped()
    {
        // The caret after "1234,5" moves from 6 to 7 because one group dot is inserted before it.
        Assert.Equal(new EditableNumberFormatResult("1.234,5", 7), LocalizedEditableNumberFormatter.Format("1234,5", "pt-BR", 6));
    }

    /// <summary>
    /// The caret keeps its place among digits: "1234|5" becomes "12,34|5" at index 5. The cases
    /// also expect extra decimals to be cut, leading zeros to be dropped, a bare separator to get a
    /// leading 0, and stray characters to be removed. Values over the maximum become
    /// 1,000,000,000,000, with the caret at its length, 17.
    /// </summary>
    [Theory]
    [InlineData("12345", "en-US", 4, "12,345", 5)]
    [InlineData("12345", "en-US", 0, "12,345", 0)]
    [InlineData("12345.678", "en-US", 9, "12,345.67", 9)]
    [InlineData("007", "en-US", 3, "7", 1)]
    [InlineData(",5", "pt-BR", 2, "0,5", 3)]
    [InlineData("1,2x3", "pt-BR", 4, "1,23", 3)]
    [InlineData("abc", "en-US", 3, "", 0)]
    [InlineData("", "en-US", 0, "", 0)]
    [InlineData("12345678901234", "en-US", 3, "1,000,000,000,000", 17)]
    [InlineData("1000000000000.5", "en-US", 15, "1,000,000,000,000", 17)]
    public void EditableFormatterKeepsRulesAndMapsCaret(string text, string locale, int caret, string expected, int expectedCaret)
    {
        Assert.Equal(new EditableNumberFormatResult(expected, expectedCaret), LocalizedEditableNumberFormatter.Format(text, locale, caret));
    }

    [Fact]
    public void ChecksVouchersAndSuggestsTheNearest()
    {
        Assert.True(KcVoucherRules.IsValid(700m));
        Assert.False(KcVoucherRules.IsValid(250m));
        // 250 is not a voucher value, and its nearest voucher values are 200 and 300.
        Assert.Equal(new KcVoucherApproximation(200m, 300m), KcVoucherRules.GetNearest(250m));
    }

    /// <summary>
    /// The cases expect no lower neighbour below the smallest voucher and no upper neighbour above
    /// the largest. They also expect null for valid values and for zero.
    /// </summary>
    [Theory]
    [InlineData(50, false, null, 100.0)]
    [InlineData(100.5, false, 100.0, 200.0)]
    [InlineData(1000000000050, false, 1000000000000.0, null)]
    [InlineData(300, true, null, null)]
    [InlineData(0, false, null, null)]
    public void VoucherNeighboursAreNullOutsideTheRange(double value, bool valid, double? lower, double? upper)
    {
        var kc = (decimal)value;
        var nearest = KcVoucherRules.GetNearest(kc);

        Assert.Equal(valid, KcVoucherRules.IsValid(kc));
        // When both neighbours are absent, GetNearest is expected to return null itself rather
        // than a pair of nulls.
        Assert.Equal(
            lower is null && upper is null ? null : new KcVoucherApproximation((decimal?)lower, (decimal?)upper),
            nearest);
    }
}
