using Autofac;
using Peldera.Logging;
using Peldera.Logging.Abstractions;
using Peldera.Logging.Abstractions.Interfaces;
using Peldera.SourceResolver.Infrastructure.Diagnostics;
using Peldera.SourceResolver.Infrastructure.ScanArgumentsConfiguration;
using Peldera.SourceResolver.PackageManagersDomain.DependencyResolution;
using Peldera.SourceResolver.PackageManagersDomain.Models;
using Xunit;

// The tests change PATH for the commands they run, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Peldera.SourceResolver.Garvirio.Tests;

/// <summary>
/// The host's part for the tests: the resolver host's container, and input folders written into
/// a fresh temporary folder. Every package is a local `file:` package, so nothing needs the registry.
/// </summary>
public sealed class GarvirioHost : IDisposable
{
    public static readonly string SystemPath = Environment.GetEnvironmentVariable("PATH")!;
    public static readonly string StubsPath = Path.Combine(FindRoot(), "stubs");

    public string Folder { get; } = Directory.CreateTempSubdirectory("garvirio-tests-").FullName;
    public ScanArguments ScanArguments { get; } = new();
    public IContainer Container { get; }

    public GarvirioHost()
    {
        Environment.SetEnvironmentVariable("PATH", StubsPath + Path.PathSeparator + SystemPath);
        Container = ResolverHost.Host.BuildContainer(ScanArguments, new TextLogger(LogLevel.Warning));
    }

    public IResolveOptionsAnalyzer Analyzer =>
        Container.Resolve<IEnumerable<IResolveOptionsAnalyzer>>().OfType<GarvirioResolveOptionsAnalyzer>().Single();

    /// <summary>
    /// app depends on liba (which depends on libb) and, for development, on libd; .npmrc makes
    /// garvirio copy `file:` packages so their own dependencies are listed too.
    /// </summary>
    public void WriteApp(string appPackageJson)
    {
        Write(".npmrc", "install-links=true\n");
        Write("app/package.json", appPackageJson);
        Write("libs/a/package.json", """{"name":"liba","version":"1.0.0","dependencies":{"libb":"file:../b"}}""");
        Write("libs/b/package.json", """{"name":"libb","version":"2.0.0"}""");
        Write("libs/d/package.json", """{"name":"libd","version":"3.0.0"}""");
    }

    /// <summary>
    /// A lerna repository with two packages, the second depending on the first.
    /// </summary>
    public void WriteLernaRepository()
    {
        Write(".npmrc", "install-links=true\n");
        Write("lerna.json", """{"packages":["packages/*"],"version":"1.0.0"}""");
        Write("package.json", """{"name":"mono","version":"1.0.0","private":true}""");
        Write("packages/one/package.json", """{"name":"one","version":"1.0.0"}""");
        Write("packages/two/package.json", """{"name":"two","version":"1.0.0","dependencies":{"one":"^1.0.0"}}""");
    }

    public void Write(string relativePath, string content)
    {
        var path = Path.Combine(Folder, relativePath);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, content);
    }

    public GarvirioResolveOptions Options(bool installDependencies = false, bool useLerna = false) =>
        new(installDependencies, useLerna, false, Path.Combine(Folder, ".npmrc"));

    public async Task<DependencyResolutionResult> Resolve(string relativeFilePath, GarvirioResolveOptions options)
    {
        var resolver = Container.ResolveNamed<IDependencyResolver>(nameof(GarvirioDependencyResolver));
        using var scope = new ScanMetadataCollectionScope("tests", Container.Resolve<IExtendedLogger>());
        return Assert.Single(await resolver.ResolveDependenciesNewTree(scope, options, Folder, relativeFilePath));
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("PATH", SystemPath);
        Container.Dispose();
        Directory.Delete(Folder, true);
    }

    private static string FindRoot()
    {
        var directory = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(directory.FullName, "GARVIRIO.sln")))
        {
            directory = directory.Parent!;
        }

        return directory.FullName;
    }
}
