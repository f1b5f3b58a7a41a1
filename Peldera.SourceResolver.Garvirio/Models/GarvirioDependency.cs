namespace Peldera.SourceResolver.Garvirio.Models;

/// <summary>
/// One package in a `garvirio ls --json` listing, keyed by its name in the parent's map. A missing
/// package carries only what was required and no version.
/// </summary>
public sealed class GarvirioDependency
{
    public string? Version { get; set; }
    public bool Dev { get; set; }
    public bool Missing { get; set; }
    public Dictionary<string, GarvirioDependency> Dependencies { get; set; } = new();
}
