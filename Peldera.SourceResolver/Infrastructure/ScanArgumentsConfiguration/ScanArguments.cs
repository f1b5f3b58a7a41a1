/*
 * Mutable settings the host fills and ScanArgumentsProvider hands out. Through IScanArguments the
 * properties are still ICollection and IDictionary instances, so readers can add to or clear the
 * same objects the host filled.
 */
using Peldera.SourceResolver.Infrastructure.HttpRequests;

namespace Peldera.SourceResolver.Infrastructure.ScanArgumentsConfiguration;

/// <summary>
/// The scan's arguments as the host sets them; lists and maps start empty.
/// </summary>
public sealed class ScanArguments : IScanArguments
{
    /// <summary>
    /// Defaults to true, so the new tree structure is used unless the host turns it off; the other
    /// two switches default to false.
    /// </summary>
    public bool ShouldUseNewTreeStructure { get; set; } = true;
    public bool ShouldResolvePartialResults { get; set; }
    public bool ShouldUseHoistFlagWhenUseLerna { get; set; }
    public ICollection<string> GradleModulesToInclude { get; set; } = new List<string>();
    public ICollection<string> GradleModulesToIgnore { get; set; } = new List<string>();
    public ICollection<string> GradleExcludedScopes { get; set; } = new List<string>();
    public ICollection<string> GradleIncludedScopes { get; set; } = new List<string>();
    public ICollection<string> GradleDevDependenciesScopes { get; set; } = new List<string>();
    public ICollection<string> GradlePluginDependenciesScopes { get; set; } = new List<string>();
    /// <summary>
    /// Starts without keys, so reading a dependency type through the indexer throws
    /// KeyNotFoundException until the host adds it.
    /// </summary>
    public IDictionary<DependencyType, string> AdditionalScanArguments { get; set; } = new Dictionary<DependencyType, string>();
    public IDictionary<ProxyType, Proxy> Proxies { get; set; } = new Dictionary<ProxyType, Proxy>();
}
