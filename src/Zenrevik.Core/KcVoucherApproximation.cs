/*
 * Nearest valid KC voucher amounts below and above a value; either side is null when it falls
 * outside the allowed range.
 */
namespace Zenrevik.Core;

public sealed record KcVoucherApproximation(decimal? Lower, decimal? Upper);
