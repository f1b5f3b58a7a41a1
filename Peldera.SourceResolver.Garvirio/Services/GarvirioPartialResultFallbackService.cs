/*
 * Builds a best-effort tree for partial-results scans without running an install. It tries to
 * write a lock file, using the without-registry command when the configured registry is
 * unreachable, and then tries to list the tree. Both steps log a warning instead of throwing when
 * they fail. When no listing comes back, or the listing is empty, it reads package.json and turns
 * each declared dependency into a one-level entry whose version is the declared range. Every
 * result is flagged as both partial and fallback.
 */
using Peldera.Infra;
using Peldera.Logging.Abstractions.Interfaces;
using Peldera.SourceResolver.Garvirio.Models;
using Peldera.SourceResolver.Infrastructure.FileSystem;
using Peldera.SourceResolver.PackageManagersDomain.Models;
using Peldera.SourceResolver.PackageManagersDomain.Services;

namespace Peldera.SourceResolver.Garvirio.Services;

/// <summary>
/// Partial results: never installs, and falls back step by step to what can still be read: the
/// listing of a fresh or an existing lock file, else the dependencies package.json declares (one
/// level, with their declared ranges). Every result is marked partial.
/// </summary>
public sealed class GarvirioPartialResultFallbackService : IGarvirioService
{
    private const string GarvirioPath = "garvirio";
    private const string PackageJsonFileName = "package.json";

    private readonly IGarvirioCommandExecutor _garvirioCommandExecutor;
    private readonly IJsonFileParser _jsonFileParser;
    private readonly IFileSystem _fileSystem;
    private readonly IExtendedLogger _logger;

    public GarvirioPartialResultFallbackService(IGarvirioCommandExecutor garvirioCommandExecutor,
        IJsonFileParser jsonFileParser, IFileSystem fileSystem, IExtendedLogger logger)
    {
        _garvirioCommandExecutor = garvirioCommandExecutor;
        _jsonFileParser = jsonFileParser;
        _fileSystem = fileSystem;
        _logger = logger;
    }

    public async Task<DependencyServiceResolutionResult<GarvirioTextTreeRow>> ResolveDependencies(string workingDirectory,
        GarvirioResolveOptions resolveOptions)
    {
        Ensure.NotNullOrWhitespace(nameof(workingDirectory), workingDirectory);

        try
        {
            // The inner await chooses which command to run. If the reachability check itself
            // throws, that is also caught and logged here.
            await (await _garvirioCommandExecutor.IsRegistryUnreachable(workingDirectory)
                ? _garvirioCommandExecutor.GeneratePackageLockFileWithoutRegistry(GarvirioPath, workingDirectory, resolveOptions.ConfigFileFullPath)
                : _garvirioCommandExecutor.GeneratePackageLockFile(GarvirioPath, workingDirectory, resolveOptions.ConfigFileFullPath));
        }
        catch (Exception e)
        {
            // An existing lock file can still be listed.
            _logger.Warning($"Could not create the package lock file in {workingDirectory}: {e.Message}");
        }

        GarvirioListResult? listResult = null;
        try
        {
            listResult = await _garvirioCommandExecutor.GenerateDependencyTree(GarvirioPath, workingDirectory);
        }
        catch (Exception e)
        {
            _logger.Warning($"Could not list the dependency tree in {workingDirectory}: {e.Message}");
        }

        // Without a lock file the listing comes back empty rather than failing.
        if (listResult == null || listResult.Dependencies.Count == 0)
        {
            // Reading and parsing package.json is not wrapped in a try, so any failure there
            // reaches the resolver's outer handlers.
            listResult = await ReadDeclaredDependencies(Path.Combine(workingDirectory, PackageJsonFileName));
        }

        var result = GarvirioTextTreeRow.Parse(listResult);
        // Both flags are set on every path, so the resolver reports FallbackSuccess even when a
        // full listing was obtained.
        result.IsPartialResult = true;
        result.IsFallback = true;
        return result;
    }

    private async Task<GarvirioListResult> ReadDeclaredDependencies(string packageJsonPath)
    {
        var packageJson = _jsonFileParser.ParseString<GarvirioPackageJson>(await _fileSystem.ReadFileAsync(packageJsonPath));
        var listResult = new GarvirioListResult();
        // Production entries go in first and TryAdd keeps the first entry for a name, so a package
        // listed in both maps stays a non-dev dependency.
        foreach (var (name, range) in packageJson?.Dependencies ?? new())
        {
            // The range is carried as Version and emitted as the row's version. An empty range is
            // dropped, because Parse skips any entry with an empty version.
            listResult.Dependencies.TryAdd(name, new GarvirioDependency { Version = range });
        }

        foreach (var (name, range) in packageJson?.DevDependencies ?? new())
        {
            listResult.Dependencies.TryAdd(name, new GarvirioDependency { Version = range, Dev = true });
        }

        return listResult;
    }
}
