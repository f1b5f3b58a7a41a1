using Peldera.SourceResolver.Infrastructure;
using Peldera.SourceResolver.Infrastructure.ScanConfiguration;
using Peldera.SourceResolver.PackageManagersDomain.DependencyResolution;

namespace Peldera.SourceResolver.Garvirio;

/// <summary>
/// Declares which manifest files route to the garvirio resolver.
/// </summary>
public sealed class GarvirioResolutionConfiguration : IResolutionConfiguration
{
    public ScanFilePattern SupportedFilePatterns =>
        new("package.json, package-lock.json, garvirio-shrinkwrap.json");

    public DependencyType DependencyType => DependencyType.Garvirio;

    /// <summary>
    /// Must equal the name under which GarvirioDependencyResolver is registered in the module.
    /// </summary>
    public string DependencyResolver => nameof(GarvirioDependencyResolver);
}
