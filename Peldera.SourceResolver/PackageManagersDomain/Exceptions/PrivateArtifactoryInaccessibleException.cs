/*
 * Signals that a private artifactory could not be reached; it always carries the status
 * PrivateArtifactoryInaccessible along with the command, error and output given.
 */
namespace Peldera.SourceResolver.PackageManagersDomain.Exceptions;

public sealed class PrivateArtifactoryInaccessibleException : PackageManagerException
{
    public PrivateArtifactoryInaccessibleException(string message, ResolvingModuleType resolvingModuleType, string command, string error, string output)
        : base(message, resolvingModuleType, DependencyResolverStatus.PrivateArtifactoryInaccessible, command, error, output)
    {
    }
}
