/*
 * Builds a proxy setting of type T from proxies keyed by ProxyType.
 */
using Peldera.SourceResolver.Infrastructure.HttpRequests;

namespace Peldera.SourceResolver.PackageManagersDomain.Services;

public interface IProxyBuilder<out T>
{
    T GetProxy(IDictionary<ProxyType, Proxy> proxies);
}
