/*
 * One node of the nested tree built by DependencyTreeBuilder: a resolved package and the nodes
 * under it.
 */
using Peldera.SourceResolver.PackageManagersDomain.Models.DependenciesScan;

namespace Peldera.SourceResolver.PackageManagersDomain.NewTreeBuilder;

public sealed class DependencyNode
{
    public ResolvedDependencyV2 Dependency { get; }
    /// <summary>
    /// The builder leaves out children already on the path from the root, so no node repeats its
    /// own ancestors.
    /// </summary>
    public IReadOnlyList<DependencyNode> Children { get; }

    public DependencyNode(ResolvedDependencyV2 dependency, IReadOnlyList<DependencyNode> children)
    {
        Dependency = dependency;
        Children = children;
    }
}
