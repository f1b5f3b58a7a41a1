using Peldera.SourceResolver.Garvirio.Models;
using Peldera.SourceResolver.PackageManagersDomain.Models;

namespace Peldera.SourceResolver.Garvirio.Services;

/// <summary>
/// Resolves the dependency tree of the package.json in a directory; registered under the class
/// name of each implementation.
/// </summary>
public interface IGarvirioService
{
    Task<DependencyServiceResolutionResult<GarvirioTextTreeRow>> ResolveDependencies(string workingDirectory,
        GarvirioResolveOptions resolveOptions);
}
