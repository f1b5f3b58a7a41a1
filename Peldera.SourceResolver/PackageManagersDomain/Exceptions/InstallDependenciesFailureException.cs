/*
 * An install failure with its command, error and output, always mapped to
 * InstallDependenciesError. The Gradle tree resolution catches it to switch to its fallback
 * project.
 */
namespace Peldera.SourceResolver.PackageManagersDomain.Exceptions;

public sealed class InstallDependenciesFailureException : PackageManagerException
{
    public InstallDependenciesFailureException(string message, ResolvingModuleType resolvingModuleType, string command, string error, string output)
        : base(message, resolvingModuleType, DependencyResolverStatus.InstallDependenciesError, command, error, output)
    {
    }
}
