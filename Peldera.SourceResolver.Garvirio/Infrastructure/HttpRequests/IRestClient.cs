namespace Peldera.SourceResolver.Infrastructure.HttpRequests;

/// <summary>
/// The HTTP client the garvirio executor checks its registry with: RestSharp's own client
/// interface (RestSharp 106, which still has Method.HEAD).
/// </summary>
public interface IRestClient : RestSharp.IRestClient
{
}
