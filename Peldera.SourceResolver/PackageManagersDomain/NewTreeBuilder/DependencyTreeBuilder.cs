using Peldera.SourceResolver.PackageManagersDomain.Models.DependenciesScan;

namespace Peldera.SourceResolver.PackageManagersDomain.NewTreeBuilder;

/// <summary>
/// Builds the nested tree from packages and parent-to-child links: the direct packages are the
/// roots. A package already on the current path is not expanded again, so cycles end.
/// </summary>
public static class DependencyTreeBuilder
{
    public static IReadOnlyList<DependencyNode> Build(IEnumerable<ResolvedDependencyV2> dependencies, ILookup<Guid, ResolvedDependencyV2> childrenById)
    {
        return dependencies.Where(d => d.IsDirect)
            .Select(d => BuildNode(d, childrenById, new HashSet<Guid>()))
            .ToList();
    }

    private static DependencyNode BuildNode(ResolvedDependencyV2 dependency, ILookup<Guid, ResolvedDependencyV2> childrenById, HashSet<Guid> path)
    {
        path.Add(dependency.Id);
        var children = childrenById[dependency.Id]
            .Where(child => !path.Contains(child.Id))
            .Select(child => BuildNode(child, childrenById, path))
            .ToList();
        path.Remove(dependency.Id);
        return new DependencyNode(dependency, children);
    }
}
