/*
 * Package managers told apart, keying the per-manager additional scan arguments.
 */
namespace Peldera.SourceResolver.Infrastructure;

public enum DependencyType
{
    Gradle,
    Garvirio,
    Lerna
}
