namespace Zenrevik.ApiClient;

/// <summary>Represents a failure while communicating with the Zenrevik API.</summary>
public sealed class ZenrevikApiException : Exception
{
    /// <summary>Initialises a new instance of the <see cref="ZenrevikApiException" /> class.</summary>
    /// <param name="message">The error message.</param>
    /// <param name="statusCode">The HTTP status code when one is available.</param>
    /// <param name="correlationId">The server correlation identifier when one is available.</param>
    /// <param name="innerException">The exception that caused this exception.</param>
    public ZenrevikApiException(
        string message,
        int? statusCode = null,
        string? correlationId = null,
        Exception? innerException = null)
        : base(message, innerException)
    {
        // Both values stay null when the failure happened before any HTTP response, such as a
        // timeout or a connection error.
        StatusCode = statusCode;
        // Taken from the problem body, so it stays null whenever the error body could not be
        // parsed or omitted it.
        CorrelationId = correlationId;
    }

    /// <summary>Gets the HTTP status code.</summary>
    public int? StatusCode { get; }

    /// <summary>Gets the server correlation identifier.</summary>
    public string? CorrelationId { get; }
}
