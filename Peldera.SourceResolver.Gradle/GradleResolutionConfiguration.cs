/*
 * Declares how Gradle projects are recognized: build.gradle and build.gradle.kts files map to the
 * Gradle dependency type and the resolver named GradleDependencyResolver.
 */
using Peldera.SourceResolver.Infrastructure;
using Peldera.SourceResolver.Infrastructure.ScanConfiguration;
using Peldera.SourceResolver.PackageManagersDomain.DependencyResolution;

namespace Peldera.SourceResolver.Gradle
{
    public sealed class GradleResolutionConfiguration : IResolutionConfiguration
    {
        public ScanFilePattern SupportedFilePatterns => new("build.gradle,build.gradle.kts");
        public DependencyType DependencyType => DependencyType.Gradle;
        public string DependencyResolver => "GradleDependencyResolver";
    }
}
