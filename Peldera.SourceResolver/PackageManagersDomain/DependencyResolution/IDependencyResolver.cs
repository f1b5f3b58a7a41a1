/*
 * Resolves one manifest, relative to a base directory, within a scan metadata scope into a
 * sequence of results. The two methods take the same inputs in a different order, one for the new
 * tree.
 */
using Peldera.SourceResolver.Infrastructure.Diagnostics;
using Peldera.SourceResolver.PackageManagersDomain.Models;

namespace Peldera.SourceResolver.PackageManagersDomain.DependencyResolution;

public interface IDependencyResolver
{
    Task<IEnumerable<DependencyResolutionResult>> ResolveDependencies(string baseDirectory, string relativeFilePath, ResolveOptions resolveOptions, IScanMetadataCollectionScope scope);

    Task<IEnumerable<DependencyResolutionResult>> ResolveDependenciesNewTree(IScanMetadataCollectionScope scope, ResolveOptions resolveOptions, string baseDirectory, string relativeFilePath);
}
