using Peldera.SourceResolver.PackageManagersDomain.Services;

namespace Peldera.SourceResolver.Gradle.Proxy
{
    /// <summary>
    /// Gradle's JVM proxy arguments built from the scan's proxies.
    /// </summary>
    public interface IGradleProxyBuilder : IProxyBuilder<string>
    {
    }
}
