/*
 * Exception for rejected conversion input, carrying an error code and, when known, the name of the
 * offending field.
 */
namespace Zenrevik.Core;

public sealed class ConversionException : Exception
{
    public ConversionException(ConversionErrorCode code, string message, string? field = null) : base(message)
    {
        Code = code;
        Field = field;
    }

    public ConversionErrorCode Code { get; }
    public string? Field { get; }
}
