/*
 * Builds the real dependency-injection container, picks its Gradle resolve-options analyzer and
 * feeds it every file under a temporary project as relative paths, then checks the options it
 * derives for the root build script. Both tests share one project made of a root script and three
 * modules named in settings.gradle. They differ only in the scan arguments and the wrapper files
 * they add.
 */
using Autofac;
using Peldera.Logging;
using Peldera.Logging.Abstractions;
using Peldera.SourceResolver.Infrastructure.ScanArgumentsConfiguration;
using Peldera.SourceResolver.PackageManagersDomain.DependencyResolution;
using Xunit;

namespace Peldera.SourceResolver.Gradle.Tests;

public class AnalyzerTests
{
    private static (DependencyResolutionConfiguration, GradleResolveOptions) Analyze(TestProject project, ScanArguments scanArguments)
    {
        using var container = ResolverHost.Host.BuildContainer(scanArguments, new TextLogger(LogLevel.Warning));
        var files = Directory.EnumerateFiles(project.Dir, "*", SearchOption.AllDirectories).Select(f => Path.GetRelativePath(project.Dir, f)).ToList();
        // Single throws unless exactly one Gradle analyzer is registered, and Result blocks until
        // the analysis finishes.
        var configuration = container.Resolve<IEnumerable<IResolveOptionsAnalyzer>>().OfType<GradleResolveOptionsAnalyzer>().Single().GenerateResolveOptions(files, project.Dir, scanArguments).Result;
        // The cast fails if the entry for the root script is not Gradle options; the tests expect
        // that entry to be the only one.
        return (configuration, (GradleResolveOptions)configuration.FileResolveConfigurations["root/build.gradle"]);
    }

    private static TestProject Project() => new TestProject()
        .Write("root/settings.gradle", "include ':lib', ':app'\ninclude ':tools'\n")
        .Write("root/build.gradle", "").Write("root/lib/build.gradle", "").Write("root/app/build.gradle", "").Write("root/tools/build.gradle", "");

    [Fact]
    public void IncludedModulesWinOverIgnoredOnesAndTheWrapperIsDetected()
    {
        using var project = Project().Write("root/gradlew", "").Write("root/gradle/wrapper/gradle-wrapper.jar", "")
            .Write("root/gradle/wrapper/gradle-wrapper.properties", "");

        // The same module is both included and ignored, and the assertions expect it kept, so
        // inclusion takes precedence.
        var (configuration, options) = Analyze(project, new ScanArguments { GradleModulesToInclude = { "app" }, GradleModulesToIgnore = { "app" } });

        Assert.Single(configuration.FileResolveConfigurations);
        Assert.True(options.UseGradleWrapper);
        Assert.Equal("root/build.gradle", options.MainGradle);
        Assert.Equal(new[] { "app" }, options.Modules.Select(m => m.Name));
        // All three module scripts are listed to be skipped, in settings order, including the kept
        // one; only the root script gets its own entry, as the first assertion checks.
        Assert.Equal(new[] { "root/lib/build.gradle", "root/app/build.gradle", "root/tools/build.gradle" }, configuration.IgnoreFiles);
    }

    [Fact]
    public void IgnoredModulesAreLeftOutWithoutAWrapper()
    {
        using var project = Project();

        var (_, options) = Analyze(project, new ScanArguments { GradleModulesToIgnore = { "lib", "tools" } });

        Assert.False(options.UseGradleWrapper);
        Assert.Equal("app", Assert.Single(options.Modules).Name);
    }
}
