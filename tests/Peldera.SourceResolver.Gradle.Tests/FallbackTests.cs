/*
 * Exercises the fallback for Gradle scripts that cannot be evaluated. It covers a full scan of a
 * failing script, the template the fallback writes in place of a script, the parser that splits a
 * script into nodes, and the cleaner that drops dependency lines using undefined variables.
 * Template and the parser test each build and dispose their own container, while the scan test
 * goes through TestProject.Resolve.
 */
using Autofac;
using Peldera.Logging;
using Peldera.Logging.Abstractions;
using Peldera.SourceResolver.Gradle.Fallback;
using Peldera.SourceResolver.Gradle.Fallback.Parser;
using Peldera.SourceResolver.Gradle.Fallback.Templates;
using Peldera.SourceResolver.Gradle.Models;
using Peldera.SourceResolver.Infrastructure.ScanArgumentsConfiguration;
using Peldera.SourceResolver.PackageManagersDomain;
using Xunit;

namespace Peldera.SourceResolver.Gradle.Tests;

public class FallbackTests
{
    [Fact]
    public void AFailingBuildIsResolvedThroughTheTemplateAndRestored()
    {
        using var project = new TestProject();
        // The call to an undefined method makes evaluation fail, which forces the fallback; the
        // plugin and dependency lines are what the template should keep.
        const string build = "apply plugin: 'java'\ndependencies {\n    compile 'com.example:liba:1.0'\n}\nnoSuchMethod()\n";
        // The properties point the build at a proxy host under the .invalid domain, so nothing is
        // downloaded, and the last assertion checks that the file still carries that setting.
        project.Write("build.gradle", build).Write("gradle.properties", "systemProp.http.proxyHost=proxy.invalid\norg.gradle.caching=false\n");

        var result = Assert.Single(project.Resolve());

        // The template keeps the plugin and the dependencies; offline, the dependency is listed
        // but unresolved.
        Assert.Equal(DependencyResolverStatus.FallbackSuccess, result.DependencyResolverStatus);
        Assert.True(result.IsPartialResult);
        Assert.Equal(new[] { "com.example:liba:1.0" }, TestProject.Lines(result.Dependencies));
        // After the fallback the user's script is back byte for byte.
        Assert.Equal(build, project.Read("build.gradle"));
        Assert.Contains("proxyHost", project.Read("gradle.properties"));
    }

    private static IContainer Container() => ResolverHost.Host.BuildContainer(new ScanArguments(), new TextLogger(LogLevel.Warning));

    /// <summary>The template written for a build file that fails, as the fallback writes it.</summary>
    private static async Task<string> Template(string build)
    {
        using var project = new TestProject().Write("build.gradle", build);
        using var container = Container();
        // With no modules passed, the template is written over build.gradle in the project folder,
        // where the next line reads it.
        await container.Resolve<IGradleFallbackService>().GenerateFallbackProject(project.Dir, project.Dir, Array.Empty<GradleModule>());
        return project.Read("build.gradle");
    }

    [Fact]
    public void TheLastLineWithoutANewlineBecomesANode()
    {
        using var container = Container();

        // The second line has no trailing newline, yet the parser still turns it into its own
        // child node.
        var root = container.Resolve<IGradleParserService>().Parse("apply plugin: 'java'\nversion = '1.0'");

        Assert.Equal(new[] { "apply plugin: 'java'", "version = '1.0'" }, root.Children.Select(n => n.Name));
    }

    [Fact]
    public async Task APluginNamedWithExtStaysAnApplyPluginAndAVariableSetTwiceKeepsItsDependency()
    {
        // 'com.example.extras' contains 'ext', and v is set both through ext and with def; the
        // template must keep the plugin line as a plugin and keep the dependency that uses $v.
        var common = await Template("apply plugin: 'java'\napply plugin: 'com.example.extras'\next.v = '1.0'\ndef v = '1.1'\ndependencies {\n    compile \"com.example:liba:$v\"\n}\n");
        Assert.Contains("\napply plugin: 'java'\napply plugin: 'com.example.extras'\n", common);
        Assert.Contains("    compile \"com.example:liba:$v\"", common);

        var android = await Template("apply plugin: 'com.android.application'\napply plugin: 'kotlin-android-extensions'\next.v = '1.0'\next.v = '1.1'\ndependencies {\n    implementation \"com.example:liba:$v\"\n}\n");
        Assert.Contains("apply plugin: 'kotlin-android-extensions'\n", android);
        // The Android variant must not move the plugin whose name contains 'ext' into an indented
        // block.
        Assert.DoesNotContain("    apply plugin: 'kotlin-android-extensions'", android);
        Assert.Contains("    implementation \"com.example:liba:$v\"", android);
    }

    [Fact]
    public void AVariableWithoutClosingQuoteIsCheckedQuickly()
    {
        var line = "    implementation $" + new string('a', 40);

        // Running on a worker task lets the check be bounded: Wait returns false if the call does
        // not finish within five seconds. ToList forces the lazy result inside the task.
        var run = Task.Run(() => new DependenciesCleaner().RemoveDependenciesWithUndefinedVariables(new[] { line }, new Dictionary<string, string>()).ToList());

        Assert.True(run.Wait(TimeSpan.FromSeconds(5)));
        // With an empty variable dictionary the $aaa… reference is undefined, so the line is
        // dropped.
        Assert.Empty(run.Result);
    }
}
