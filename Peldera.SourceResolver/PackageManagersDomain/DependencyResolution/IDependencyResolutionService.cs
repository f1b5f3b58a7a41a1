using Peldera.SourceResolver.PackageManagersDomain.Models;
using Peldera.SourceResolver.PackageManagersDomain.Models.DependenciesScan;

namespace Peldera.SourceResolver.PackageManagersDomain.DependencyResolution;

/// <summary>
/// Builds one result at a time: reset, set its parts, add packages and links, then end it.
/// </summary>
public interface IDependencyResolutionService
{
    void ResetDependencyResolution();
    void SetPackageManagerFile(string packageManagerFile);
    void SetResolvingModuleType(ResolvingModuleType resolvingModuleType);
    void SetDependencyResolverStatus(DependencyResolverStatus status);
    void SetMessage(string message);
    void SetIsPartialResult(bool isPartialResult);

    /// <summary>
    /// Adds the package, or merges it into the one already added with the same name and version,
    /// and returns the package kept.
    /// </summary>
    ResolvedDependencyV2 AddDependency(ResolvedDependencyV2 dependency);

    void AddLink(ResolvedDependencyV2 parent, ResolvedDependencyV2 child);
    DependencyResolutionResult EndDependencyResolution();
    DependencyResolutionResult EndDependencyResolutionOldTree();
}
