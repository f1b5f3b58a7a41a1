namespace Peldera.SourceResolver.Garvirio.Models;

/// <summary>
/// The declared dependencies of a package.json, name to version range.
/// </summary>
public sealed class GarvirioPackageJson
{
    public Dictionary<string, string> Dependencies { get; set; } = new();
    public Dictionary<string, string> DevDependencies { get; set; } = new();
}
