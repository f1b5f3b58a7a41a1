namespace Peldera.SourceResolver.Infrastructure;

/// <summary>
/// The resolver host's settings, filled by the host.
/// </summary>
public sealed class SourceResolverConfiguration : ISourceResolverConfiguration
{
    public bool DisablePackageManagersProxy { get; set; }
}
