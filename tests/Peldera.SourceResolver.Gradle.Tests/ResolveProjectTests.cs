using Peldera.SourceResolver.PackageManagersDomain;
using Peldera.SourceResolver.PackageManagersDomain.Models;
using Xunit;

namespace Peldera.SourceResolver.Gradle.Tests;

/// <summary>
/// A multi-module Groovy project resolved once with the real Gradle, offline.
/// </summary>
public sealed class ResolvedProjectFixture : IDisposable
{
    public TestProject Project { get; } = new();
    public List<DependencyResolutionResult> Results { get; }

    public ResolvedProjectFixture()
    {
        // The repository holds liba 1.0 and 1.1, libt 1.0, and libb 2.0 depending on liba 1.0,
        // while missing 9.9 is never written. The settings split one include over two lines and
        // rename extra to extras, and the root's task uses the << form.
        Project.Artifact("liba", "1.0").Artifact("liba", "1.1").Artifact("libt", "1.0").Artifact("libb", "2.0", "liba:1.0")
            .Write("settings.gradle", "include ':lib',\n        ':app'\ninclude ':extra'\nfindProject(':extra').name = 'extras'\n")
            .Write("build.gradle", $"allprojects {{\n    {Project.Repository}\n}}\napply plugin: 'java'\n" +
                                   "dependencies {\n    compile 'com.example:libb:2.0'\n    testCompile 'com.example:libt:1.0'\n}\n" +
                                   "task hello << {\n    println 'hello'\n}\n")
            .Write("lib/build.gradle", "apply plugin: 'java'\ndependencies { compile 'com.example:liba:1.0' }\n")
            .Write("extra/build.gradle", "apply plugin: 'java'\ndependencies { compile 'com.example:libt:1.0' }\n")
            .Write("app/build.gradle", "apply plugin: 'java'\ndependencies {\n    compile project(':lib')\n    compile 'com.example:libb:2.0'\n" +
                                       "    compile 'com.example:liba:1.1'\n    compile 'com.example:missing:9.9'\n" +
                                       "    runtime 'com.example:liba:1.+'\n    testCompile 'com.example:libt:1.0'\n}\n");
        // Resolution runs Gradle once here, and every test in the class reuses these results.
        Results = Project.Resolve();
    }

    public void Dispose() => Project.Dispose();
}

public class ResolveProjectTests : IClassFixture<ResolvedProjectFixture>
{
    private readonly List<DependencyResolutionResult> _results;
    private readonly TestProject _project;

    public ResolveProjectTests(ResolvedProjectFixture fixture)
    {
        _results = fixture.Results;
        _project = fixture.Project;
    }

    [Fact]
    public void ResolvesRootAndEachModuleIntoATree()
    {
        // Results follow the settings' include order after the root script.
        Assert.Equal(new[] { "build.gradle", "lib/build.gradle", "app/build.gradle", "extra/build.gradle" }, _results.Select(r => r.PackageManagerFile));
        Assert.All(_results, r => Assert.Equal(ResolvingModuleType.Module, r.ResolvingModuleType));
        Assert.All(_results, r => Assert.Equal(DependencyResolverStatus.Success, r.DependencyResolverStatus));

        // In the root, libb keeps its liba 1.0 child since nothing else asks for liba, and the
        // testCompile entry is marked dev.
        Assert.Equal(new[] { "com.example:libb:2.0", "  com.example:liba:1.0", "com.example:libt:1.0 dev" }, TestProject.Lines(_results[0].Dependencies));
        // The project(':lib') row is left out, its 1.0 -> 1.1 child kept; the missing coordinate
        // stays as a direct dependency and makes the result partial.
        var app = _results[2];
        Assert.True(app.IsPartialResult);
        // The runtime liba:1.+ entry is absent because dynamic versions are left out.
        Assert.Equal(new[] { "com.example:liba:1.1", "com.example:libb:2.0", "  com.example:liba:1.1", "com.example:missing:9.9", "com.example:libt:1.0 dev" },
            TestProject.Lines(app.Dependencies));
        // Every coordinate the root asks for exists in the repository, so its result is complete.
        Assert.False(_results[0].IsPartialResult);
        // The module renamed with findProject(...).name is resolved as "extras".
        Assert.Equal(new[] { "com.example:libt:1.0" }, TestProject.Lines(_results[3].Dependencies));
        // The build file that Gradle read with doLast is the user's own again.
        Assert.Contains("task hello << {", _project.Read("build.gradle"));
    }
}
