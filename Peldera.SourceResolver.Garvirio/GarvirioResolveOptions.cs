/*
 * Carries the per-manifest settings the analyzer computes (whether to install dependencies,
 * whether to use lerna and its hoist flag, and the configuration file path), tagged with the
 * garvirio dependency type and the resolver's registered name.
 */
using Peldera.SourceResolver.Infrastructure;
using Peldera.SourceResolver.PackageManagersDomain.Models;

namespace Peldera.SourceResolver.Garvirio;

public sealed class GarvirioResolveOptions : ResolveOptions
{
    public bool InstallDependencies { get; }
    
    public bool UseLerna { get; }

    public bool LernaHoist { get; }
    
    public string ConfigFileFullPath { get; }

    public GarvirioResolveOptions(bool installDependencies, bool useLerna, bool lernaHoist, string? configFileFullPath = null) 
        : base(DependencyType.Garvirio, nameof(GarvirioDependencyResolver))
    {
        ConfigFileFullPath = configFileFullPath;
        InstallDependencies = installDependencies;
        UseLerna = useLerna;
        LernaHoist = lernaHoist;
    }
}
