/*
 * Shared limits: two fraction digits for input and results, an inclusive input cap of one
 * trillion, the formula tag stamped on results, and the two accepted locales.
 */
namespace Zenrevik.Core;

public static class ZenrevikRules
{
    public const int MaximumFractionDigits = 2;
    public const string FormulaVersion = "ed-kc-v1";
    public const decimal MaximumInput = 1_000_000_000_000m;
    public static readonly IReadOnlyList<string> SupportedLocales = ["pt-BR", "en-US"];
}
