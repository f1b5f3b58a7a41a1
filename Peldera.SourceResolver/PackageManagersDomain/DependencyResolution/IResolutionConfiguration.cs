using Peldera.SourceResolver.Infrastructure;
using Peldera.SourceResolver.Infrastructure.ScanConfiguration;

namespace Peldera.SourceResolver.PackageManagersDomain.DependencyResolution;

/// <summary>
/// A plug-in's manifest names, its dependency type and the name of its resolver.
/// </summary>
public interface IResolutionConfiguration
{
    ScanFilePattern SupportedFilePatterns { get; }
    DependencyType DependencyType { get; }
    string DependencyResolver { get; }
}
