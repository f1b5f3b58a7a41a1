using Peldera.SourceResolver.PackageManagersDomain;
using Xunit;

namespace Peldera.SourceResolver.Gradle.Tests;

public class FallbackTests
{
    [Fact]
    public void AFailingBuildIsResolvedThroughTheTemplateAndRestored()
    {
        using var project = new TestProject();
        const string build = "apply plugin: 'java'\ndependencies {\n    compile 'com.example:liba:1.0'\n}\nnoSuchMethod()\n";
        project.Write("build.gradle", build).Write("gradle.properties", "systemProp.http.proxyHost=proxy.invalid\norg.gradle.caching=false\n");

        var result = Assert.Single(project.Resolve());

        // The template keeps the plugin and the dependencies; offline, the dependency is listed
        // but unresolved.
        Assert.Equal(DependencyResolverStatus.FallbackSuccess, result.DependencyResolverStatus);
        Assert.True(result.IsPartialResult);
        Assert.Equal(new[] { "com.example:liba:1.0" }, TestProject.Lines(result.Dependencies));
        Assert.Equal(build, project.Read("build.gradle"));
        Assert.Contains("proxyHost", project.Read("gradle.properties"));
    }
}
