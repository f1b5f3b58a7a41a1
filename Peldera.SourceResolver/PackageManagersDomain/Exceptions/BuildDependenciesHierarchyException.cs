namespace Peldera.SourceResolver.PackageManagersDomain.Exceptions;

/// <summary>
/// The package manager could not list the dependency tree.
/// </summary>
public sealed class BuildDependenciesHierarchyException : PackageManagerException
{
    public BuildDependenciesHierarchyException(string message, ResolvingModuleType resolvingModuleType, string command, string error, string output)
        : base(message, resolvingModuleType, DependencyResolverStatus.BuildDependenciesHierarchyError, command, error, output)
    {
    }
}
