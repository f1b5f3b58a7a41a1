/*
 * Turns a scanned file list into a garvirio resolution plan. Package.json paths are queued
 * shortest first, and each gets GarvirioResolveOptions built from the package-lock config value, a
 * sibling lerna.json, the hoist scan flag and a workspaces key in its content. When a root uses
 * hoisted lerna or workspaces, the package.json files below its directory join the ignore list and
 * leave the queue. A failure on one file is logged and that file is removed, so the queue shrinks
 * on every pass.
 */
using Peldera.Logging.Abstractions.Interfaces;
using Peldera.SourceResolver.Infrastructure.ScanArgumentsConfiguration;
using Peldera.SourceResolver.Garvirio.Services;
using Peldera.SourceResolver.PackageManagersDomain;
using Peldera.SourceResolver.PackageManagersDomain.DependencyResolution;
using Peldera.SourceResolver.PackageManagersDomain.Exceptions;
using Peldera.SourceResolver.PackageManagersDomain.NewTreeBuilder;
using Peldera.SourceResolver.PackageManagersDomain.Services;
using Peldera.Infra;
using Newtonsoft.Json;

namespace Peldera.SourceResolver.Garvirio;

/// <summary>
/// Builds one GarvirioResolveOptions entry per package.json and marks nested manifests to be ignored
/// when a root resolution covers them.
/// </summary>
public sealed class GarvirioResolveOptionsAnalyzer : IResolveOptionsAnalyzer
{
    private const string LernaJsonFileName = "lerna.json";
    private readonly IGarvirioCommandExecutor _garvirioCommandExecutor;
    private readonly IConfigurationFileProvider _configurationFileProvider;
    private readonly IExtendedLogger _logger;

    public GarvirioResolveOptionsAnalyzer(IGarvirioCommandExecutor garvirioCommandExecutor,
        IConfigurationFileProvider configurationFileProvider, IExtendedLogger logger)
    {
        _garvirioCommandExecutor = garvirioCommandExecutor;
        _configurationFileProvider = configurationFileProvider;
        _logger = logger;
    }

    /// <summary>
    /// Files not named package.json get neither options nor an ignore entry; an empty list returns
    /// an empty configuration.
    /// </summary>
    public async Task<DependencyResolutionConfiguration> GenerateResolveOptions(
        IEnumerable<string> relativeFilePaths, string baseDirectory,
        IScanArguments scanArguments)
    {
        var dependencyResolutionConfiguration = new DependencyResolutionConfiguration();
        
        // Looked up once for the base directory, so every entry shares the same configuration file
        // path.
        var garvirioConfigurationFilePath =
            _configurationFileProvider.GetConfigurationFilePath(baseDirectory, ".npmrc");

        // Sorting by length puts a parent before anything nested in it, because a nested path
        // carries the parent's directory as a prefix: "package.json" (12) comes before
        // "app/package.json" (16), which comes before "app/sub/package.json" (20). Each root
        // therefore claims its children before they can be processed on their own.
        var packageJsons = relativeFilePaths.Where(path =>
                Path.GetFileName(path)
                    .ToLower()
                    .EqualsIgnoreCase("package.json"))
            .OrderBy(x => x.Length)
            .ToList();

        // Declared outside the try so that both catch blocks can remove the file that failed;
        // otherwise the same head of the queue would be retried forever.
        var currentPackageJson = string.Empty;
        
        while (packageJsons.Any())
        {
            try
            {
                currentPackageJson = packageJsons.First();

                var relativeDirectory = Path.GetDirectoryName(currentPackageJson);
                var directory = Path.Combine(baseDirectory, relativeDirectory ?? string.Empty);

                // A relative path next to the manifest, so it can be matched against the scanned
                // relative paths below.
                var potentialLernaConfigPath = Path.Combine(Path.GetDirectoryName(currentPackageJson) ?? string.Empty, LernaJsonFileName);

                // Partial-result scans never get this flag; otherwise it is set only when garvirio's
                // package-lock config reads false.
                var installDependencies = !scanArguments.ShouldResolvePartialResults &&
                                             !await _garvirioCommandExecutor.GetPackageLockConfigValue("garvirio", directory);

                // Lerna is used only when a lerna.json appears in the scanned list in the same
                // directory as this package.json, as compared by EqualsIgnoreCase.
                var useLerna = relativeFilePaths.Any(x =>
                    potentialLernaConfigPath.EqualsIgnoreCase(x));

                var useHoist = useLerna && scanArguments.ShouldUseHoistFlagWhenUseLerna;

                // Can throw InvalidFileException for unparsable JSON; this happens before the Add,
                // so that package.json gets no options.
                var yarnWorkspacesProject =
                    IsYarnWorkspacesProject(Path.Combine(baseDirectory, currentPackageJson));

                dependencyResolutionConfiguration.FileResolveConfigurations.Add(
                    currentPackageJson,
                    new GarvirioResolveOptions(installDependencies, useLerna, useHoist, garvirioConfigurationFilePath));
                
                // Removed before the nested scan, so the root never ends up in its own ignore
                // list.
                packageJsons.Remove(currentPackageJson);

                // Skip nested package.json files:
                // - In lerna: because we bootstrap, 
                // - In garvirio workspaces: because garvirio install resolves at root level
                if (useLerna && useHoist || yarnWorkspacesProject)
                {
                    // Match on whole directory segments: a sibling like "app2" is not claimed by root
                    // "app", and an empty root directory claims every remaining file.
                    var linkedPackageJsons = packageJsons.Where(x => !x.EqualsIgnoreCase(currentPackageJson))
                        .Where(x => IsUnderDirectory(
                            Path.GetDirectoryName(x) ?? string.Empty,
                            Path.GetDirectoryName(currentPackageJson) ?? string.Empty)).ToList();
                    // The ignored files are also taken out of the queue, so they never receive
                    // options of their own.
                    dependencyResolutionConfiguration.IgnoreFiles.AddRange(linkedPackageJsons);
                    foreach (var linkedPackageJson in linkedPackageJsons)
                    {
                        packageJsons.Remove(linkedPackageJson);
                    }
                }
            }
            catch (InvalidFileException e)
            {
                // Invalid JSON is treated as a per-file problem: it is logged as a warning and the
                // loop moves on.
                packageJsons.Remove(currentPackageJson);
                _logger.Warning(e.Message);
            }
            catch (Exception e)
            {
                // Any other failure, including a PrerequisiteException from the package-lock
                // config query, drops only this file.
                packageJsons.Remove(currentPackageJson);
                _logger.Error($"Fail to add {currentPackageJson} to resolution", e);
            }
        }

        return dependencyResolutionConfiguration;
    }

    /// <summary>
    /// Compares whole path segments: root "app" claims "app" and "app/sub" but not "app2". An empty
    /// root (a package.json at the base directory) claims everything.
    /// </summary>
    private static bool IsUnderDirectory(string directory, string rootDirectory)
    {
        if (rootDirectory.Length == 0)
        {
            return true;
        }

        return directory == rootDirectory ||
               directory.StartsWith(rootDirectory + Path.DirectorySeparatorChar) ||
               directory.StartsWith(rootDirectory + Path.AltDirectorySeparatorChar);
    }

    private bool IsYarnWorkspacesProject(string packageJsonPath)
    {
        // A missing file counts as not being a workspaces project rather than as an error.
        if (!File.Exists(packageJsonPath))
        {
            return false;
        }
        
        try
        {
            // The whole text is lowercased before parsing, so a key spelled "Workspaces" also
            // matches; only the presence of the key matters, not its value.
            dynamic? packageJsonObj = JsonConvert.DeserializeObject<object>(File.ReadAllText(packageJsonPath).ToLower());
            return packageJsonObj?.SelectToken("workspaces") != null;
        }
        catch (JsonException e)
        {
            throw new InvalidFileException(
                $"File {packageJsonPath} is not a valid Json",
                ResolvingModuleType.Garvirio,
                message: $"File {packageJsonPath} could not be deserialized as a dynamic json",
                error: e.ToString());
        }
    }
}
