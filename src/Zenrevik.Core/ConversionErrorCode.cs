/*
 * Enumerates four codes for classifying why a conversion failed.
 */
namespace Zenrevik.Core;

public enum ConversionErrorCode
{
    InvalidDirection,
    InvalidDecimal,
    ValueOutOfRange,
    MissingInput,
}
