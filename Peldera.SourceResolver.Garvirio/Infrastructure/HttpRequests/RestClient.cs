namespace Peldera.SourceResolver.Infrastructure.HttpRequests;

/// <summary>
/// RestSharp's client; the registrar module's assembly scan registers it for IRestClient.
/// </summary>
public sealed class RestClient : RestSharp.RestClient, IRestClient
{
}
