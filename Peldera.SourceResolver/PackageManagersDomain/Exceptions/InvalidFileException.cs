namespace Peldera.SourceResolver.PackageManagersDomain.Exceptions;

/// <summary>
/// A manifest that cannot be read. The summary is the exception's message; the detailed message
/// is kept as the output and the underlying error as the error.
/// </summary>
public sealed class InvalidFileException : PackageManagerException
{
    public InvalidFileException(string summary, ResolvingModuleType resolvingModuleType, string message = null, string error = null)
        : base(summary, resolvingModuleType, DependencyResolverStatus.InvalidFile, error: error, output: message)
    {
    }
}
