using System.Collections.Immutable;

namespace Peldera.SourceResolver.PackageManagersDomain.Models;

/// <summary>
/// Rows a package manager service produced for one manifest, with whether they are partial, come
/// from a fallback, and which manifest (module path) they belong to.
/// </summary>
public sealed class DependencyServiceResolutionResult<T>
{
    public IReadOnlyList<T> Dependencies { get; set; } = ImmutableList<T>.Empty;
    public bool IsPartialResult { get; set; }
    public bool IsFallback { get; set; }
    public string ModulePath { get; set; }

    public void Deconstruct(out DependencyServiceResolutionResult<T> tree, out bool isFallback, out string modulePath)
    {
        tree = this;
        isFallback = IsFallback;
        modulePath = ModulePath;
    }
}
