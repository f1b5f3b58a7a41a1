/*
 * Outcome of one resolution. InProgress is the zero value and is also what a reset result starts
 * with.
 */
namespace Peldera.SourceResolver.PackageManagersDomain;

public enum DependencyResolverStatus
{
    InProgress,
    Success,
    FallbackSuccess,
    RuntimeError,
    PrerequisiteError,
    InstallDependenciesError,
    PrivateArtifactoryInaccessible,
    BuildDependenciesHierarchyError,
    InvalidFile,
    GradleAndroidxDependencyError
}
