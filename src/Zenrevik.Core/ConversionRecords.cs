/*
 * Request and result records for the conversion; the result echoes the inputs alongside the
 * rounded amount, its unit, formula version and digit count.
 */
namespace Zenrevik.Core;

public sealed record ConversionRequest(ConversionDirection Direction, decimal Amount, decimal TareEdPer100Kc);
public sealed record ConversionResult(ConversionDirection Direction, decimal InputAmount, decimal TareEdPer100Kc, decimal ResultAmount, string ResultUnit, string FormulaVersion, int RoundedFractionDigits);
