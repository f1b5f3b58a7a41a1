/*
 * Creates a throwaway project folder for the Gradle tests and writes scripts and a local Maven
 * repository into it. It can run the resolver host on that folder and flatten the resulting trees
 * into comparable text lines. Write and Artifact return the instance so calls chain, and Dispose
 * deletes the folder with everything in it.
 */
using Peldera.Logging;
using Peldera.Logging.Abstractions;
using Peldera.SourceResolver.Infrastructure.ScanArgumentsConfiguration;
using Peldera.SourceResolver.PackageManagersDomain.Models;
using Peldera.SourceResolver.PackageManagersDomain.NewTreeBuilder;

namespace Peldera.SourceResolver.Gradle.Tests;

/// <summary>
/// Writes test input into a temporary folder: build scripts and a file:// Maven repository of
/// POMs with empty jars.
/// </summary>
public sealed class TestProject : IDisposable
{
    /// <summary>
    /// Each instance gets its own fresh temporary folder with the given prefix.
    /// </summary>
    public string Dir { get; } = Directory.CreateTempSubdirectory("gradle-test").FullName;

    public TestProject Write(string relativePath, string content)
    {
        var path = Path.Combine(Dir, relativePath);
        // Parent folders are created first so nested paths such as lib/build.gradle can be
        // written.
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, content);
        return this;
    }

    public string Read(string relativePath) => File.ReadAllText(Path.Combine(Dir, relativePath));

    public TestProject Artifact(string artifact, string version, string dependency = null)
    {
        var folder = $"repo/com/example/{artifact}/{version}/{artifact}-{version}";
        // The dependency is given as artifact:version in the same group; for example,
        // Artifact("libb", "2.0", "liba:1.0") writes repo/com/example/libb/2.0/libb-2.0.pom
        // declaring liba 1.0 next to an empty jar.
        var dependencies = dependency == null ? "" : $"<dependencies><dependency><groupId>com.example</groupId><artifactId>{dependency.Split(':')[0]}</artifactId><version>{dependency.Split(':')[1]}</version></dependency></dependencies>";
        return Write(folder + ".jar", "").Write(folder + ".pom",
            $"<project><modelVersion>4.0.0</modelVersion><groupId>com.example</groupId><artifactId>{artifact}</artifactId><version>{version}</version>{dependencies}</project>");
    }

    /// <summary>
    /// Doubled braces stay literal in the interpolated string, giving a repositories block ready to
    /// paste into a build script.
    /// </summary>
    public string Repository => $"repositories {{ maven {{ url \"file://{Dir}/repo\" }} }}";

    /// <summary>
    /// Runs the resolver host on the folder.
    /// </summary>
    public List<DependencyResolutionResult> Resolve(ScanArguments scanArguments = null)
    {
        using var container = ResolverHost.Host.BuildContainer(scanArguments ?? new ScanArguments(), new TextLogger(LogLevel.Warning));
        // Blocks until the scan finishes; the container is disposed when the method returns.
        return ResolverHost.Host.Scan(container, Dir).GetAwaiter().GetResult();
    }

    /// <summary>
    /// The tree as lines "name:version[ dev]", two spaces per level.
    /// </summary>
    public static List<string> Lines(IEnumerable<DependencyNode> nodes, string indent = "")
    {
        // Each node's line is followed by its children's lines at two more spaces, so libb with
        // child liba gives "com.example:libb:2.0" and then "  com.example:liba:1.0".
        return nodes.SelectMany(n => new[] { $"{indent}{n.Dependency}{(n.Dependency.IsDevelopment ? " dev" : "")}" }
            .Concat(Lines(n.Children, indent + "  "))).ToList();
    }

    public void Dispose() => Directory.Delete(Dir, true);
}
