/*
 * Treats a KC amount as valid when it is a whole multiple of the smallest voucher, and otherwise
 * finds the neighbouring multiples on either side.
 */
namespace Zenrevik.Core;

public static class KcVoucherRules
{
    public static readonly IReadOnlyList<decimal> VoucherValues = [100m, 300m, 500m, 1000m, 3000m, 5000m, 10000m];

    /// <summary>
    /// This relies on the list staying sorted in ascending order.
    /// </summary>
    private static decimal SmallestVoucher => VoucherValues[0];

    public static bool IsValid(decimal kcValue) =>
        kcValue >= SmallestVoucher &&
        decimal.Truncate(kcValue) == kcValue &&
        kcValue % SmallestVoucher == 0m;

    public static KcVoucherApproximation? GetNearest(decimal kcValue)
    {
        if (kcValue <= 0m || IsValid(kcValue))
        {
            return null;
        }

        // For example, 250 gives a lower value of 200 and an upper value of 300, while 50 gives a
        // lower value of 0, which is reported as null.
        var lower = decimal.Floor(kcValue / SmallestVoucher) * SmallestVoucher;
        var upper = lower + SmallestVoucher;
        return new KcVoucherApproximation(lower >= SmallestVoucher ? lower : null, upper <= ZenrevikRules.MaximumInput ? upper : null);
    }
}
