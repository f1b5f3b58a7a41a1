/*
 * Registers the Gradle assembly's types with Autofac. Every type except preprocessors and fallback
 * templates is registered by its interfaces, with a new instance for each dependency. The resolver
 * is also registered under its class name as an IDependencyResolver, and preprocessors and
 * templates are keyed by class name, so consumers look them up by name, as the resolver's
 * constructor does.
 */
using Autofac;
using Peldera.SourceResolver.PackageManagersDomain.DependencyResolution;
using Peldera.SourceResolver.Gradle.Fallback.Templates;
using Peldera.SourceResolver.Gradle.PreProcessors;

namespace Peldera.SourceResolver.Gradle;

public sealed class GradleRegistrarModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        // These filters leave IPreProcessor and IFallbackTemplate types to the explicit keyed
        // lines below, so a new implementation needs its own line.
        builder.RegisterAssemblyTypes(typeof(AssemblyAnchor).Assembly)
            .Where(t => !t.GetInterfaces().Contains(typeof(IPreProcessor)))
            .Where(t => !t.GetInterfaces().Contains(typeof(IFallbackTemplate)))
            .AsImplementedInterfaces().InstancePerDependency();

        // Register GradleDependencyResolver with IDependencyResolver interface and name
        builder.RegisterType<GradleDependencyResolver>().Named<IDependencyResolver>(nameof(GradleDependencyResolver));

        // Keyed Registration for IPreProcessor
        builder.RegisterType<CommentsPreProcessor>().Keyed<IPreProcessor>(nameof(CommentsPreProcessor)).AsSelf().InstancePerDependency();
        // This key must match the name the resolver's constructor uses for its index lookup.
        builder.RegisterType<DeprecatedMethodsPreProcessor>().Keyed<IPreProcessor>(nameof(DeprecatedMethodsPreProcessor)).AsSelf().InstancePerDependency();

        // Keyed Registration for IFallbackTemplate
        builder.RegisterType<CommonTemplate>().Keyed<IFallbackTemplate>(nameof(CommonTemplate)).AsSelf().InstancePerDependency();
        builder.RegisterType<AndroidTemplate>().Keyed<IFallbackTemplate>(nameof(AndroidTemplate)).AsSelf().InstancePerDependency();
    }
}
