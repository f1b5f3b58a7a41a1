using Peldera.SourceResolver.PackageManagersDomain.Models.DependenciesScan;

namespace Peldera.SourceResolver.PackageManagersDomain.TextTreeParser;

/// <summary>
/// A row of a text dependency tree; Hierarchy grows with the depth, only its order matters.
/// </summary>
public interface ITextTreeRow
{
    int Hierarchy { get; set; }
    bool ShouldBeIgnored { get; set; }
    ResolvedDependencyV2 ToResolvedDependencyV2(bool isDirect);
}
