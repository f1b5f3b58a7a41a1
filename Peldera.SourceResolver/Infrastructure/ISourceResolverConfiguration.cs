/*
 * Host setting that can switch off package managers' proxy use.
 */
namespace Peldera.SourceResolver.Infrastructure;

public interface ISourceResolverConfiguration
{
    bool DisablePackageManagersProxy { get; }
}
