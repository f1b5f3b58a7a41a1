/*
 * Runs the garvirio dependency resolver and its options analyzer from the resolver host's
 * container over small package.json layouts that GarvirioHost writes into a temporary folder. Each
 * test writes a layout and then either resolves one file or asks the analyzer for options.
 * Resolving tests check the status, the message and the dependency tree flattened by Tree into one
 * string. Analyzer tests check which files get their own options and which are ignored. xUnit
 * makes a new class instance per test, so every test gets its own host, folder and container, and
 * Dispose puts PATH back and deletes the folder.
 */
using Peldera.SourceResolver.PackageManagersDomain;
using Peldera.SourceResolver.PackageManagersDomain.Models;
using Peldera.SourceResolver.PackageManagersDomain.NewTreeBuilder;
using Xunit;

namespace Peldera.SourceResolver.Garvirio.Tests;

public sealed class GarvirioResolverTests : IDisposable
{
    private const string App =
        """{"name":"app","version":"1.0.0","dependencies":{"liba":"file:../libs/a"},"devDependencies":{"libd":"file:../libs/d"}}""";

    private const string AppWithMissingPackage =
        """{"name":"app","version":"1.0.0","dependencies":{"gone":"file:../gone"},"devDependencies":{"libd":"file:../libs/d"}}""";

    /// <summary>
    /// Built with each instance; its constructor puts the stubs folder at the front of PATH.
    /// </summary>
    private readonly GarvirioHost _host = new();

    /// <summary>
    /// Restores PATH, so a PATH a test sets for itself does not outlive that test.
    /// </summary>
    public void Dispose() => _host.Dispose();

    [Fact]
    public async Task ResolvesThePackageJsonTreeWithProdAndDevDependencies()
    {
        _host.WriteApp(App);

        var result = await _host.Resolve("app/package.json", _host.Options());

        Assert.Equal(DependencyResolverStatus.Success, result.DependencyResolverStatus);
        Assert.Equal("app/package.json", result.PackageManagerFile);
        // Read as: liba with libb one level below it, then the dev-only libd.
        Assert.Equal("liba:1.0.0 >libb:2.0.0 libd:3.0.0(dev)", Tree(result.Dependencies));
    }

    [Fact]
    public async Task AnalyzerGivesTheLernaRootItsOptionsAndIgnoresItsPackages()
    {
        _host.WriteLernaRepository();
        // Setting this flag is what makes the analyzer turn LernaHoist on.
        _host.ScanArguments.ShouldUseHoistFlagWhenUseLerna = true;

        // The files are passed unsorted, mixing the lerna root with its packages.
        var configuration = await _host.Analyzer.GenerateResolveOptions(
            new[] { "packages/two/package.json", "lerna.json", "package.json", "packages/one/package.json" },
            _host.Folder, _host.ScanArguments);

        // Only the root package.json gets options; lerna.json gets none.
        var (file, options) = Assert.Single(configuration.FileResolveConfigurations);
        var garvirioOptions = Assert.IsType<GarvirioResolveOptions>(options);
        Assert.Equal("package.json", file);
        Assert.True(garvirioOptions.UseLerna);
        Assert.True(garvirioOptions.LernaHoist);
        // garvirio's package-lock setting is on, so nothing needs installing.
        Assert.False(garvirioOptions.InstallDependencies);
        Assert.Equal(Path.Combine(_host.Folder, ".npmrc"), garvirioOptions.ConfigFileFullPath);
        // Order sorts the ignored files, so the order the analyzer returns them in does not
        // matter.
        Assert.Equal(new[] { "packages/one/package.json", "packages/two/package.json" }, configuration.IgnoreFiles.Order());
    }

    [Fact]
    public async Task AnalyzerLeavesASiblingWithALongerNameToItsOwnResolution()
    {
        _host.Write("app/package.json", """{"name":"app","version":"1.0.0","workspaces":["packages/*"]}""");
        _host.Write("app/packages/one/package.json", """{"name":"one","version":"1.0.0"}""");
        _host.Write("app2/package.json", """{"name":"app2","version":"1.0.0"}""");

        var configuration = await _host.Analyzer.GenerateResolveOptions(
            new[] { "app/package.json", "app2/package.json", "app/packages/one/package.json" }, _host.Folder, _host.ScanArguments);

        // app2 shares the prefix "app" but is not under app/, so it keeps its own configuration;
        // only the workspace package under app/ is ignored.
        Assert.Equal(new[] { "app/package.json", "app2/package.json" }, configuration.FileResolveConfigurations.Keys.Order());
        Assert.Equal(new[] { "app/packages/one/package.json" }, configuration.IgnoreFiles);
    }

    [Fact]
    public async Task AnalyzerSkipsAnInvalidPackageJson()
    {
        _host.WriteApp(App);
        // A lone "{" is invalid JSON.
        _host.Write("broken/package.json", "{");

        var configuration = await _host.Analyzer
            .GenerateResolveOptions(new[] { "app/package.json", "broken/package.json" }, _host.Folder, _host.ScanArguments);

        // The broken file gets no options, and the valid one is still configured.
        Assert.Equal("app/package.json", Assert.Single(configuration.FileResolveConfigurations).Key);
    }

    [Fact]
    public async Task PartialResultsFallBackToTheDeclaredDependencies()
    {
        _host.WriteApp(AppWithMissingPackage);
        // Without this flag the missing package would end in an error instead of a fallback.
        _host.ScanArguments.ShouldResolvePartialResults = true;

        var result = await _host.Resolve("app/package.json", _host.Options());

        Assert.Equal(DependencyResolverStatus.FallbackSuccess, result.DependencyResolverStatus);
        Assert.True(result.IsPartialResult);
        // With listing failed, the tree is the declared specs: each name with its file: spec in
        // place of a version, and no children.
        Assert.Equal("gone:file:../gone libd:file:../libs/d(dev)", Tree(result.Dependencies));
    }

    [Fact]
    public async Task ListingWithoutProdDependenciesStillGivesTheDevTree()
    {
        _host.WriteApp("""{"name":"app","version":"1.0.0","devDependencies":{"liba":"file:../libs/a"}}""");

        var result = await _host.Resolve("app/package.json", _host.Options());

        Assert.Equal(DependencyResolverStatus.Success, result.DependencyResolverStatus);
        // libb comes in through the dev-only liba, so it is marked dev too.
        Assert.Equal("liba:1.0.0(dev) >libb:2.0.0(dev)", Tree(result.Dependencies));
    }

    [Fact]
    public async Task LernaRootIsBootstrappedBeforeItIsListed()
    {
        _host.WriteLernaRepository();

        var result = await _host.Resolve("package.json", _host.Options(useLerna: true));

        Assert.Equal(DependencyResolverStatus.Success, result.DependencyResolverStatus);
        // node_modules/one inside package two shows that the sibling was linked before the listing
        // ran.
        Assert.True(Directory.Exists(Path.Combine(_host.Folder, "packages/two/node_modules/one")));
    }

    [Theory]
    [InlineData(false, "Node.js")]
    [InlineData(true, "Garvirio")]
    public async Task MissingNodeOrGarvirioIsAPrerequisiteError(bool withNode, string missing)
    {
        // withNode false leaves PATH as the stubs folder alone and expects Node.js in the message.
        // True keeps the system folders minus any that hold garvirio and expects Garvirio.
        _host.WriteApp(App);
        // Only the stand-in on PATH leaves node out; PATH without the stand-in leaves garvirio out.
        Environment.SetEnvironmentVariable("PATH", withNode
            ? string.Join(Path.PathSeparator, GarvirioHost.SystemPath.Split(Path.PathSeparator).Where(p => !File.Exists(Path.Combine(p, "garvirio"))))
            : GarvirioHost.StubsPath);

        var result = await _host.Resolve("app/package.json", _host.Options());

        Assert.Equal(DependencyResolverStatus.PrerequisiteError, result.DependencyResolverStatus);
        Assert.Equal($"Garvirio package manager failed - {missing} is not installed", result.Message);
    }

    [Fact]
    public async Task FailingInstallIsAnInstallDependenciesError()
    {
        _host.WriteApp(AppWithMissingPackage);

        // Installing is turned on, and the file: package it points to does not exist, so the
        // install fails.
        var result = await _host.Resolve("app/package.json", _host.Options(installDependencies: true));

        Assert.Equal(DependencyResolverStatus.InstallDependenciesError, result.DependencyResolverStatus);
        Assert.Equal("Garvirio package manager failed - Could not install dependencies in GarvirioService", result.Message);
        // A failed install gives no tree at all, not a partial one.
        Assert.Empty(result.Dependencies);
    }

    /// <summary>
    /// "name:version", "(dev)" for development packages, one ">" per level below the direct ones.
    /// </summary>
    private static string Tree(IEnumerable<DependencyNode> nodes, string prefix = "") =>
        string.Join(" ", nodes.Select(n =>
            $"{prefix}{n.Dependency}{(n.Dependency.IsDevelopment ? "(dev)" : "")}" +
            (n.Children.Count > 0 ? " " + Tree(n.Children, prefix + ">") : "")));
}
