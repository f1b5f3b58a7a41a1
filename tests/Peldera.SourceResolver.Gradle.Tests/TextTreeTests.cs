/*
 * Feeds a fixed Gradle dependency report through the Gradle text-tree row parser and the shared
 * text-tree resolver, then checks the tree the resolution service ends with. The scope lists
 * passed to the parser decide which configurations count and which mark development dependencies.
 */
using Peldera.SourceResolver.Gradle.Models;
using Peldera.SourceResolver.PackageManagersDomain.DependencyResolution;
using Peldera.SourceResolver.PackageManagersDomain.TextTreeParser;
using Xunit;

namespace Peldera.SourceResolver.Gradle.Tests;

public class TextTreeTests
{
    /// <summary>
    /// Four configurations: one with a project row, two conflict arrows, a dynamic version and a
    /// FAILED entry; one whose lines carry (n); a test one; and an empty one.
    /// </summary>
    private const string Output = """
        ------------------------------------------------------------
        Root project
        ------------------------------------------------------------

        compileClasspath - Compile classpath for source set 'main'.
        +--- project :lib
        |    \--- com.example:liba:1.0 -> 1.1
        +--- com.example:libb:2.0
        |    \--- com.example:liba:1.0 -> 1.1
        +--- com.example:dyn:1.+
        \--- com.example:missing:9.9 FAILED

        implementation - Implementation only dependencies for source set 'main'. (n)
        \--- com.example:libn:3.0 (n)

        testCompileClasspath - Compile classpath for source set 'test'.
        +--- com.example:libb:2.0
        \--- com.example:libt:1.0

        annotationProcessor - Annotation processors and their dependencies for source set 'main'.
        No dependencies
        """;

    private static DependencyResolutionService Resolve(string[] excluded, string[] included, string[] dev)
    {
        // The three lists are the excluded, included and development scopes; callers pass null for
        // lists they leave unset.
        var rows = new GradleTextTreeRow().Parse(Output, true, excluded, included, dev);
        var service = new DependencyResolutionService();
        // The resolver pushes the parsed rows into the service, which builds the trees returned by
        // its two End methods.
        TextTreeDependencyResolver<IGradleTextTreeRow>.ResolveTreeDependencies(rows, service);
        return service;
    }

    [Fact]
    public void RowsBecomeOneTreeAcrossConfigurations()
    {
        var service = Resolve(new[] { "implementation" }, null, null);

        var result = service.EndDependencyResolution();

        // Project rows and dynamic versions are left out, "a -> b" keeps b, FAILED makes the result
        // partial, and a package met in a test configuration too stays non-development.
        Assert.True(result.IsPartialResult);
        Assert.Equal(new[] { "com.example:liba:1.1", "com.example:libb:2.0", "  com.example:liba:1.1", "com.example:missing:9.9", "com.example:libt:1.0 dev" },
            TestProject.Lines(result.Dependencies));
        // The older tree form holds the same four top-level entries as the new tree.
        Assert.Equal(4, service.EndDependencyResolutionOldTree().Dependencies.Count);
    }

    [Fact]
    public void IncludedScopesWinOverExcludedOnesAndDevScopesMarkDevelopment()
    {
        // implementation is excluded, included and dev at once, and only its (n) row survives, so
        // inclusion wins, limits output to that configuration and marks it dev.
        var result = Resolve(new[] { "implementation" }, new[] { "implementation" }, new[] { "implementation" }).EndDependencyResolution();

        Assert.Equal(new[] { "com.example:libn:3.0 dev" }, TestProject.Lines(result.Dependencies));
    }
}
