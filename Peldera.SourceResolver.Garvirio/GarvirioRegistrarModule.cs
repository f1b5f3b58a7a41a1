using Autofac;
using Peldera.SourceResolver.Garvirio.Services;
using Peldera.SourceResolver.PackageManagersDomain.DependencyResolution;

namespace Peldera.SourceResolver.Garvirio;

/// <summary>
/// Registers every type in the assembly, then adds keyed and named registrations so callers can
/// pick a specific garvirio service or the resolver by name.
/// </summary>
public sealed class GarvirioRegistrarModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        builder
            .RegisterAssemblyTypes(typeof(AssemblyAnchor).Assembly)
            .AsImplementedInterfaces()
            .InstancePerDependency();

        // Keyed registrations let a consumer choose between the full and the partial-result
        // fallback implementation of IGarvirioService.
        builder
            .RegisterType<GarvirioService>()
            .AsImplementedInterfaces()
            .InstancePerDependency()
            .Keyed<IGarvirioService>("GarvirioService");
        
        builder
            .RegisterType<GarvirioPartialResultFallbackService>()
            .AsImplementedInterfaces()
            .InstancePerDependency()
            .Keyed<IGarvirioService>("GarvirioPartialResultFallbackService");

        // The name must match DependencyResolver in GarvirioResolutionConfiguration and the name passed
        // by GarvirioResolveOptions, or resolution lookups fail.
        builder
            .RegisterType<GarvirioDependencyResolver>()
            .Named<IDependencyResolver>(nameof(GarvirioDependencyResolver));
    }
}
