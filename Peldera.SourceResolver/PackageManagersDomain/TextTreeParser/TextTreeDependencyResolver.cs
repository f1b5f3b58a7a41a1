using Peldera.SourceResolver.PackageManagersDomain.DependencyResolution;
using Peldera.SourceResolver.PackageManagersDomain.Models;
using Peldera.SourceResolver.PackageManagersDomain.Models.DependenciesScan;

namespace Peldera.SourceResolver.PackageManagersDomain.TextTreeParser;

public static class TextTreeDependencyResolver<T> where T : ITextTreeRow
{
    /// <summary>
    /// Walks the rows in order: a row's parent is the nearest earlier row with a smaller Hierarchy.
    /// Rows marked ignored are not added; their children hang on the nearest kept ancestor, or are
    /// direct when there is none. Packages met again (e.g. in another configuration) are merged
    /// by the service.
    /// </summary>
    public static void ResolveTreeDependencies(DependencyServiceResolutionResult<T> tree, IDependencyResolutionService dependencyResolutionService)
    {
        dependencyResolutionService.SetIsPartialResult(tree.IsPartialResult);
        var path = new Stack<(int Hierarchy, ResolvedDependencyV2 Dependency)>();
        foreach (var row in tree.Dependencies)
        {
            while (path.Count > 0 && path.Peek().Hierarchy >= row.Hierarchy)
            {
                path.Pop();
            }

            var parent = path.Select(p => p.Dependency).FirstOrDefault(d => d != null);
            ResolvedDependencyV2 dependency = null;
            if (!row.ShouldBeIgnored)
            {
                dependency = dependencyResolutionService.AddDependency(row.ToResolvedDependencyV2(isDirect: parent == null));
                if (parent != null)
                {
                    dependencyResolutionService.AddLink(parent, dependency);
                }
            }

            path.Push((row.Hierarchy, dependency));
        }
    }
}
