namespace Peldera.SourceResolver.Garvirio.Models;

/// <summary>
/// The top of a `garvirio ls --json` listing. A listing with nothing to show has no dependencies
/// key, so the map starts empty instead of null.
/// </summary>
public sealed class GarvirioListResult
{
    public Dictionary<string, GarvirioDependency> Dependencies { get; set; } = new();
}
