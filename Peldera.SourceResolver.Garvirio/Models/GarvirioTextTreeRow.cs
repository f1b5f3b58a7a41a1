using System.Collections.Immutable;
using Peldera.SourceResolver.PackageManagersDomain;
using Peldera.SourceResolver.PackageManagersDomain.Models;
using Peldera.SourceResolver.PackageManagersDomain.Models.DependenciesScan;
using Peldera.SourceResolver.PackageManagersDomain.TextTreeParser;

namespace Peldera.SourceResolver.Garvirio.Models;

/// <summary>
/// One package of a garvirio listing as a tree row. Parse walks the listing depth first, so each
/// row follows its parent and Hierarchy is the depth (1 for a direct dependency).
/// </summary>
public sealed class GarvirioTextTreeRow : ITextTreeRow
{
    private string Name { get; }
    private string Version { get; }
    private bool Development { get; }
    public int Hierarchy { get; set; }
    public bool ShouldBeIgnored { get; set; }

    public GarvirioTextTreeRow(string name, string version, bool development, int hierarchy)
    {
        Name = name;
        Version = version;
        Development = development;
        Hierarchy = hierarchy;
    }

    public ResolvedDependencyV2 ToResolvedDependencyV2(bool isDirect)
    {
        return new ResolvedDependencyV2(Guid.NewGuid(), Name, Version, isDirect, Development,
            ResolvingModuleType.Garvirio, false, false, new ResolvedDependencyAdditionalData());
    }

    public static DependencyServiceResolutionResult<GarvirioTextTreeRow> Parse(GarvirioListResult? listResult)
    {
        var rows = ImmutableList.CreateBuilder<GarvirioTextTreeRow>();
        foreach (var (name, dependency) in listResult?.Dependencies ?? new())
        {
            // Only the top-level entries carry the dev flag, so their children inherit it.
            AddRows(rows, name, dependency, dependency.Dev, 1);
        }

        return new DependencyServiceResolutionResult<GarvirioTextTreeRow> { Dependencies = rows.ToImmutable() };
    }

    private static void AddRows(ImmutableList<GarvirioTextTreeRow>.Builder rows, string name, GarvirioDependency dependency,
        bool development, int hierarchy)
    {
        // A missing package has no version and nothing below it.
        if (dependency.Missing || string.IsNullOrEmpty(dependency.Version))
        {
            return;
        }

        rows.Add(new GarvirioTextTreeRow(name, dependency.Version, development, hierarchy));
        foreach (var (childName, child) in dependency.Dependencies ?? new())
        {
            AddRows(rows, childName, child, development, hierarchy + 1);
        }
    }
}
