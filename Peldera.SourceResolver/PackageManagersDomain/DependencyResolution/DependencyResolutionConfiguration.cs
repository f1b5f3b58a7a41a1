using Peldera.SourceResolver.PackageManagersDomain.Models;

namespace Peldera.SourceResolver.PackageManagersDomain.DependencyResolution;

/// <summary>
/// An analyzer's answer: options per manifest to resolve, and manifests the host must skip.
/// </summary>
public sealed class DependencyResolutionConfiguration
{
    public List<string> IgnoreFiles { get; } = new();
    public IDictionary<string, ResolveOptions> FileResolveConfigurations { get; } = new Dictionary<string, ResolveOptions>();
}
