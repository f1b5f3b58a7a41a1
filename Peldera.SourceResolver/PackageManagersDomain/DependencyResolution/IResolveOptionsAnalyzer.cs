/*
 * Turns a scan's manifest paths, relative to the base directory, into per-file options and files
 * to skip.
 */
using Peldera.SourceResolver.Infrastructure.ScanArgumentsConfiguration;

namespace Peldera.SourceResolver.PackageManagersDomain.DependencyResolution;

public interface IResolveOptionsAnalyzer
{
    Task<DependencyResolutionConfiguration> GenerateResolveOptions(IEnumerable<string> relativeFilePaths, string baseDirectory, IScanArguments scanArguments);
}
