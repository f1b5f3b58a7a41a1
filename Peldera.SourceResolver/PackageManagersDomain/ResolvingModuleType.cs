/*
 * Tells which kind of module a resolved package, result or exception belongs to.
 */
namespace Peldera.SourceResolver.PackageManagersDomain;

public enum ResolvingModuleType
{
    Package,
    Module,
    Gradle,
    Garvirio
}
