using Peldera.SourceResolver.Infrastructure;

namespace Peldera.SourceResolver.PackageManagersDomain.Models;

/// <summary>
/// Per-manifest options; DependencyResolverName is the name the resolver is registered under.
/// </summary>
public abstract class ResolveOptions
{
    public DependencyType DependencyType { get; }
    public string DependencyResolverName { get; }

    protected ResolveOptions(DependencyType dependencyType, string dependencyResolverName)
    {
        DependencyType = dependencyType;
        DependencyResolverName = dependencyResolverName;
    }
}
