/*
 * Raises a prerequisite failure through PackageManagerException. Each constructor passes the
 * status PrerequisiteError unless the caller supplies its own status.
 */
namespace Peldera.SourceResolver.PackageManagersDomain.Exceptions;

/// <summary>
/// The package manager, or something it needs, is missing or unusable.
/// </summary>
public sealed class PrerequisiteException : PackageManagerException
{
    public PrerequisiteException(string message, ResolvingModuleType resolvingModuleType)
        : base(message, resolvingModuleType, DependencyResolverStatus.PrerequisiteError)
    {
    }

    public PrerequisiteException(string message, ResolvingModuleType resolvingModuleType, DependencyResolverStatus status)
        : base(message, resolvingModuleType, status)
    {
    }

    /// <summary>
    /// Also carries the failing command's text, error and output, and keeps the status at
    /// PrerequisiteError.
    /// </summary>
    public PrerequisiteException(string message, ResolvingModuleType resolvingModuleType, string command, string error, string output)
        : base(message, resolvingModuleType, DependencyResolverStatus.PrerequisiteError, command, error, output)
    {
    }
}
