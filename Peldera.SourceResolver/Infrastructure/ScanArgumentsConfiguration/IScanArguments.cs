/*
 * Per-scan settings read by resolvers. They include switches for tree structure, partial results
 * and Lerna hoisting. Gradle module and scope filters are string collections. Additional argument
 * strings are keyed by dependency type, and proxies are keyed by scheme.
 */
using Peldera.SourceResolver.Infrastructure.HttpRequests;

namespace Peldera.SourceResolver.Infrastructure.ScanArgumentsConfiguration;

public interface IScanArguments
{
    bool ShouldUseNewTreeStructure { get; }
    bool ShouldResolvePartialResults { get; }
    bool ShouldUseHoistFlagWhenUseLerna { get; }
    ICollection<string> GradleModulesToInclude { get; }
    ICollection<string> GradleModulesToIgnore { get; }
    ICollection<string> GradleExcludedScopes { get; }
    ICollection<string> GradleIncludedScopes { get; }
    ICollection<string> GradleDevDependenciesScopes { get; }
    ICollection<string> GradlePluginDependenciesScopes { get; }
    IDictionary<DependencyType, string> AdditionalScanArguments { get; }
    IDictionary<ProxyType, Proxy> Proxies { get; }
}
