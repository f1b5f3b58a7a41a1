/*
 * Proxy schemes that key the scan arguments' proxy map.
 */
namespace Peldera.SourceResolver.Infrastructure.HttpRequests;

public enum ProxyType
{
    Http,
    Https
}
