/*
 * Resolves a one-line Java script while PATH holds only the temporary project folder, so no Gradle
 * executable can be found. The test expects a single unfinished package result with no
 * dependencies.
 */
using Peldera.SourceResolver.PackageManagersDomain;
using Xunit;

namespace Peldera.SourceResolver.Gradle.Tests;

/// <summary>
/// Disabling parallelization keeps this collection from running alongside others while PATH is
/// changed.
/// </summary>
[CollectionDefinition(nameof(GradleMissingTests), DisableParallelization = true)]
public class GradleMissingCollection
{
}

/// <summary>
/// Changes PATH of the test process, so it runs alone.
/// </summary>
[Collection(nameof(GradleMissingTests))]
public class GradleMissingTests
{
    [Fact]
    public void WithoutGradleTheBuildFileGetsOneUnfinishedResult()
    {
        using var project = new TestProject().Write("build.gradle", "apply plugin: 'java'\n");
        var path = Environment.GetEnvironmentVariable("PATH");
        Environment.SetEnvironmentVariable("PATH", project.Dir);
        try
        {
            var result = Assert.Single(project.Resolve());

            Assert.Equal("build.gradle", result.PackageManagerFile);
            Assert.Equal(ResolvingModuleType.Package, result.ResolvingModuleType);
            Assert.Equal(DependencyResolverStatus.InProgress, result.DependencyResolverStatus);
            Assert.Empty(result.Dependencies);
        }
        finally
        {
            // Restored in finally so a failed assertion does not leave the process PATH pointing
            // at a folder that is about to be deleted.
            Environment.SetEnvironmentVariable("PATH", path);
        }
    }
}
