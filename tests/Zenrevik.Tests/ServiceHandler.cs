using System.Net;
using System.Text;

namespace Zenrevik.Tests;

/// <summary>
/// Answers requests as the conversion API service would: a status with a JSON body, or an
/// HttpRequestException when the answer is null, as for an unreachable service.
/// </summary>
internal sealed class ServiceHandler(Func<HttpRequestMessage, string, (HttpStatusCode Status, string Body)?> answer) : HttpMessageHandler
{
    public int Calls { get; private set; }

    public Func<HttpRequestMessage, string, (HttpStatusCode Status, string Body)?> Answer { get; set; } = answer;

    public TimeSpan Delay { get; set; }

    public static ServiceHandler Json(HttpStatusCode status, string body) => new((_, _) => (status, body));

    public static ServiceHandler Unreachable() => new((_, _) => null);

    public Zenrevik.ApiClient.ZenrevikHttpApiClient Client(TimeSpan? timeout = null) =>
        new(new HttpClient(this) { BaseAddress = new Uri("http://localhost/"), Timeout = timeout ?? TimeSpan.FromSeconds(5) });

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        Calls++;
        await Task.Delay(Delay, cancellationToken);
        var body = request.Content is null ? string.Empty : await request.Content.ReadAsStringAsync(cancellationToken);
        var reply = Answer(request, body) ?? throw new HttpRequestException("Connection refused.");
        return new HttpResponseMessage(reply.Status) { Content = new StringContent(reply.Body, Encoding.UTF8, "application/json") };
    }
}
