using Autofac;
using Autofac.Core;
using Peldera.Logging.Abstractions.Interfaces;
using Peldera.SourceResolver.CommandExecution;
using Peldera.SourceResolver.Garvirio;
using Peldera.SourceResolver.Gradle;
using Peldera.SourceResolver.Infrastructure;
using Peldera.SourceResolver.Infrastructure.Diagnostics;
using Peldera.SourceResolver.Infrastructure.FileSystem;
using Peldera.SourceResolver.Infrastructure.OperatingSystem;
using Peldera.SourceResolver.Infrastructure.ScanArgumentsConfiguration;
using Peldera.SourceResolver.Infrastructure.UserContextConfiguration;
using Peldera.SourceResolver.PackageManagersDomain.DependencyResolution;
using Peldera.SourceResolver.PackageManagersDomain.Models;
using Peldera.SourceResolver.PackageManagersDomain.Services;

namespace ResolverHost;

/// <summary>
/// The resolver host's part: the container with the framework services and the plug-ins'
/// registrar modules, and the scan of one folder.
/// </summary>
public static class Host
{
    /// <summary>
    /// The plug-ins' registrar modules; a plug-in joins the host by being listed here.
    /// </summary>
    public static IModule[] PluginModules() => new IModule[]
    {
        new GradleRegistrarModule(),
        new GarvirioRegistrarModule(),
    };

    public static IContainer BuildContainer(IScanArguments scanArguments, IExtendedLogger logger)
    {
        var builder = new ContainerBuilder();
        builder.RegisterInstance(logger).As<IExtendedLogger>();
        builder.RegisterInstance(new ScanArgumentsProvider(scanArguments)).As<IScanArgumentsProvider>();
        builder.RegisterType<CommandExecutor>().As<ICommandExecutor>();
        builder.RegisterType<FileSystem>().As<IFileSystem>();
        builder.RegisterType<SourceResolverConfiguration>().As<ISourceResolverConfiguration>();
        builder.RegisterType<UserContextProvider>().As<IUserContextProvider>();
        builder.RegisterType<OperatingSystemProvider>().As<IOperatingSystemProvider>();
        builder.RegisterType<DependencyResolutionService>().As<IDependencyResolutionService>();
        builder.RegisterType<JsonFileParser>().As<IJsonFileParser>();
        builder.RegisterType<ConfigurationFileProvider>().As<IConfigurationFileProvider>();
        foreach (var module in PluginModules())
        {
            builder.RegisterModule(module);
        }

        return builder.Build();
    }

    /// <summary>
    /// Lists the folder's files (outside hidden folders and node_modules). A plug-in whose
    /// configuration's patterns match a file gets all files through its analyzers (they pick their
    /// manifests themselves and need the files beside them, e.g. settings.gradle); the resolver
    /// named in each manifest's options then runs.
    /// </summary>
    public static async Task<List<DependencyResolutionResult>> Scan(IContainer container, string folder)
    {
        var scanArguments = container.Resolve<IScanArgumentsProvider>().GetScanArguments();
        var logger = container.Resolve<IExtendedLogger>();
        var files = Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories)
            .Select(f => Path.GetRelativePath(folder, f))
            .Where(f => !f.Split(Path.DirectorySeparatorChar).Any(part => part.StartsWith('.') || part == "node_modules"))
            .OrderBy(f => f, StringComparer.Ordinal)
            .ToList();

        var results = new List<DependencyResolutionResult>();
        using var scope = new ScanMetadataCollectionScope(Path.GetFileName(folder), logger);
        foreach (var configuration in container.Resolve<IEnumerable<IResolutionConfiguration>>())
        {
            if (!files.Any(configuration.SupportedFilePatterns.IsMatch))
            {
                continue;
            }

            var analyzers = container.Resolve<IEnumerable<IResolveOptionsAnalyzer>>()
                .Where(a => a.GetType().Assembly == configuration.GetType().Assembly);
            foreach (var analyzer in analyzers)
            {
                var resolution = await analyzer.GenerateResolveOptions(files, folder, scanArguments);
                foreach (var (file, options) in resolution.FileResolveConfigurations.Where(c => !resolution.IgnoreFiles.Contains(c.Key)))
                {
                    var resolver = container.ResolveNamed<IDependencyResolver>(options.DependencyResolverName);
                    results.AddRange(scanArguments.ShouldUseNewTreeStructure
                        ? await resolver.ResolveDependenciesNewTree(scope, options, folder, file)
                        : await resolver.ResolveDependencies(folder, file, options, scope));
                }
            }
        }

        return results;
    }
}
