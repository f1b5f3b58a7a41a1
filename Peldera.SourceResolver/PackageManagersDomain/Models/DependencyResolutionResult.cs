using Peldera.SourceResolver.PackageManagersDomain.Models.DependenciesScan;
using Peldera.SourceResolver.PackageManagersDomain.NewTreeBuilder;

namespace Peldera.SourceResolver.PackageManagersDomain.Models;

/// <summary>
/// The result for one manifest. In the new tree form Dependencies holds the direct packages with
/// their children nested; in the old form it is the flat list of every package, without children.
/// </summary>
public sealed class DependencyResolutionResult
{
    public string PackageManagerFile { get; init; }
    public ResolvingModuleType ResolvingModuleType { get; init; }
    public DependencyResolverStatus DependencyResolverStatus { get; init; }
    public string Message { get; init; }
    public bool IsPartialResult { get; init; }
    public IReadOnlyList<DependencyNode> Dependencies { get; init; } = Array.Empty<DependencyNode>();
}
