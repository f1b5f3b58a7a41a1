/*
 * Resolves the dependencies of one Gradle build file into dependency resolution results, one for
 * each generated tree, or a single package-level result when resolution can't start or tree
 * generation fails. Both public entry points wrap the same private path in a logging span. That
 * path saves the build file's original text, rewrites the file through the deprecated-methods
 * preprocessor, checks that Gradle is installed, generates trees and feeds each tree through the
 * dependency resolution service. The service holds the state of whichever result is being built,
 * so every result follows a reset, set file/type/status, end sequence that must not interleave.
 * Files changed on disk are restored from a dictionary of original contents in finally blocks.
 */
using Peldera.Infra;
using Peldera.Logging.Abstractions.Interfaces;
using Peldera.Logging.Apm.Extensions;
using Peldera.SourceResolver.Infrastructure.Diagnostics;
using Peldera.SourceResolver.Infrastructure.FileSystem;
using Peldera.SourceResolver.Infrastructure.ScanArgumentsConfiguration;
using Peldera.SourceResolver.Gradle.Fallback;
using Peldera.SourceResolver.Gradle.Models;
using Peldera.SourceResolver.Gradle.PreProcessors;
using Peldera.SourceResolver.Gradle.Services;
using Peldera.SourceResolver.PackageManagersDomain;
using Peldera.SourceResolver.PackageManagersDomain.DependencyResolution;
using Peldera.SourceResolver.PackageManagersDomain.Exceptions;
using Peldera.SourceResolver.PackageManagersDomain.Models;
using Peldera.SourceResolver.PackageManagersDomain.Models.DependenciesScan;
using Peldera.SourceResolver.PackageManagersDomain.NewTreeBuilder;
using Peldera.SourceResolver.PackageManagersDomain.TextTreeParser;
using System.IO;
using Autofac.Features.Indexed;
using MoreLinq;

namespace Peldera.SourceResolver.Gradle;

public sealed partial class GradleDependencyResolver : IDependencyResolver
{
    /// <summary>
    /// One service instance is reused for the package-level result and for every module result, so
    /// its state always belongs to the result currently being built.
    /// </summary>
    private readonly IDependencyResolutionService _dependencyResolutionService;
    private readonly IFileSystem _fileSystem;
    /// <summary>
    /// Looked up by key in the constructor, and the registrar keys it with the class name, so the
    /// two names must stay in step.
    /// </summary>
    private readonly IPreProcessor _deprecatedMethodsPreProcessor;
    private readonly IGradleFallbackService _fallbackService;
    private readonly IGradleService _gradleService;
    private readonly IScanArguments _scanArguments;
    private readonly IExtendedLogger _logger;

    public GradleDependencyResolver(
        IGradleService gradleService,
        IGradleFallbackService fallbackService,
        IIndex<string, IPreProcessor> preProcessors,
        IScanArgumentsProvider scanArgumentsProvider,
        IDependencyResolutionService dependencyResolutionService,
        IFileSystem fileSystem,
        IExtendedLogger logger)
    {
        _logger = logger;
        _gradleService = gradleService;
        _fallbackService = fallbackService;
        // Scan arguments are read once here, so EndDependencyResolution uses the tree format that
        // was fixed at construction.
        _scanArguments = scanArgumentsProvider.GetScanArguments();
        _dependencyResolutionService = dependencyResolutionService;
        _fileSystem = fileSystem;
        _deprecatedMethodsPreProcessor = preProcessors[nameof(DeprecatedMethodsPreProcessor)];
    }

    /// <summary>
    /// Runs the same path as ResolveDependenciesNewTree, which takes the same arguments in a
    /// different order; only the span name differs.
    /// </summary>
    public Task<IEnumerable<DependencyResolutionResult>> ResolveDependencies(string baseDirectory, string relativeFilePath, ResolveOptions resolveOptions, IScanMetadataCollectionScope scope)
    {
        return _logger.CaptureSpanAsync($"File: {relativeFilePath}", () => TryResolveDependencies(scope, resolveOptions, baseDirectory, relativeFilePath), "GradleDependencyResolver: old tree");
    }

    public Task<IEnumerable<DependencyResolutionResult>> ResolveDependenciesNewTree(IScanMetadataCollectionScope scope, ResolveOptions resolveOptions, string baseDirectory, string relativeFilePath)
    {
        return _logger.CaptureSpanAsync($"File: {relativeFilePath}", () => TryResolveDependencies(scope, resolveOptions, baseDirectory, relativeFilePath), "GradleDependencyResolver: new tree");
    }

    /// <summary>
    /// Reads the build file, rewrites it through the deprecated-methods preprocessor, then resolves
    /// from its directory. The untouched build file content stays in originalContentOfFiles, so the
    /// fallback's finally block writes it back along with the module and properties files, and it
    /// is written back once more when resolution ends, however it ends.
    /// </summary>
    private async Task<IEnumerable<DependencyResolutionResult>> TryResolveDependencies(IScanMetadataCollectionScope scope, ResolveOptions resolveOptions, string baseDirectory, string relativeFilePath)
    {
        using var internalScope = scope.StartNewScope(nameof(GradleDependencyResolver));
        Ensure.NotNullOrWhitespace(nameof(baseDirectory), baseDirectory);
        Ensure.NotNullOrWhitespace(nameof(relativeFilePath), relativeFilePath);
        // The cast below relies on this check.
        Ensure.That($"Must be of type {typeof(GradleResolveOptions)}", resolveOptions is GradleResolveOptions);

        var gradleResolveOptions = (GradleResolveOptions)resolveOptions;
        
        var originalContentOfFiles = new Dictionary<string, string>();
        var buildFilePath = Path.Combine(baseDirectory, relativeFilePath);
        // KeepBuildFile adds nothing when the file is absent, so TryGetValue misses, no rewrite
        // happens and buildFileContent stays null, which makes the finally block skip its write.
        await KeepBuildFile(originalContentOfFiles, buildFilePath);
        
        if (originalContentOfFiles.TryGetValue(buildFilePath, out var buildFileContent))
        {
            // The preprocessed text replaces the file on disk, while the dictionary keeps the
            // untouched text for restoring.
            await ChangeTasksToUseDoLast(buildFilePath, buildFileContent);
        }

        // For example, base "/repo" and relative "app/build.gradle" give working directory
        // "/repo/app", while the project directory stays "/repo".
        var workingDirectory = Path.GetDirectoryName(buildFilePath);
        try
        {
            return await TryResolveDependenciesNewTree(baseDirectory, relativeFilePath, workingDirectory!, gradleResolveOptions, originalContentOfFiles);
        }
        finally
        {
            if (buildFileContent != null)
            {
                await _fileSystem.WriteFileAsync(buildFilePath, buildFileContent);
            }
        }
    }

    private async Task<IEnumerable<DependencyResolutionResult>> TryResolveDependenciesNewTree(string projectDirectory, string relativeFilePath, string workingDirectory, GradleResolveOptions resolveOptions, Dictionary<string, string> originalContentOfFiles)
    {
        // The package-level result is set up first and is returned alone only if Gradle is missing
        // or tree generation throws.
        _dependencyResolutionService.ResetDependencyResolution();
        _dependencyResolutionService.SetPackageManagerFile(relativeFilePath);
        _dependencyResolutionService.SetResolvingModuleType(ResolvingModuleType.Package);
        _dependencyResolutionService.SetDependencyResolverStatus(DependencyResolverStatus.InProgress);

        if (!await _gradleService.IsInstalled(workingDirectory, resolveOptions.UseGradleWrapper))
        {
            _logger.Error("Gradle package manager is not installed");
            // On this path only an error is logged, so the returned result keeps the InProgress
            // status set above.
            return new[] { EndDependencyResolution() };
        }
        
        var dependencyResolutionList = new List<DependencyResolutionResult>();
        IEnumerable<DependencyServiceResolutionResult<IGradleTextTreeRow>> results;
        try
        {
            results = await GenerateDependencyTree(projectDirectory, workingDirectory, resolveOptions.IgnoreFailedPackages, resolveOptions.UseGradleWrapper, resolveOptions.MainGradle, resolveOptions.Modules, originalContentOfFiles);
        }
        catch (PackageManagerException e)
        {
            e.Log(_logger);
            _dependencyResolutionService.SetDependencyResolverStatus(e.Status);
            _dependencyResolutionService.SetMessage($"Gradle package manager failed - {e.Message}");
            return new[] { EndDependencyResolution() };
        }
        catch (Exception e)
        {
            _logger.Error($"GradleDependencyResolver failed.", e);
            _dependencyResolutionService.SetDependencyResolverStatus(DependencyResolverStatus.RuntimeError);
            _dependencyResolutionService.SetMessage($"GradleDependencyResolver failed - {e.Message}");
            return new[] { EndDependencyResolution() };
        }

        // Each tree gets its own Module-typed result keyed by its module path, and the
        // package-level state is reset, so a successful run returns only module results, or an
        // empty list when there are no trees.
        foreach (var (tree, isFallback, modulePath) in results)
        {
            try
            {
                _dependencyResolutionService.ResetDependencyResolution();
                _dependencyResolutionService.SetPackageManagerFile(modulePath);
                _dependencyResolutionService.SetResolvingModuleType(ResolvingModuleType.Module);
                var status = isFallback ? DependencyResolverStatus.FallbackSuccess : DependencyResolverStatus.Success;
                _dependencyResolutionService.SetDependencyResolverStatus(status);
                TextTreeDependencyResolver<IGradleTextTreeRow>.ResolveTreeDependencies(tree, _dependencyResolutionService);
                dependencyResolutionList.Add(EndDependencyResolution());
            }
            catch (Exception ex)
            {
                _logger.Error($"GradleDependencyResolver failed to build dependency tree for: {modulePath}.", ex);
                _dependencyResolutionService.SetDependencyResolverStatus(DependencyResolverStatus.RuntimeError);
                _dependencyResolutionService.SetMessage($"GradleDependencyResolver failed - {ex.Message}");
                dependencyResolutionList.Add(EndDependencyResolution());
            }
        }

        return dependencyResolutionList;
    }

    /// <summary>
    /// Saves the module manifests and gradle.properties into the same dictionary that already holds
    /// the build file, generates the fallback project, reruns generation with isFallback set and
    /// marks the trees partial; the finally block then writes back every saved entry, which
    /// includes the original build file text.
    /// </summary>
    private async Task<IEnumerable<DependencyServiceResolutionResult<IGradleTextTreeRow>>> TryToFallback(string projectDirectory, string workingDirectory, bool ignoreFailedPackages, bool useGradleWrapper, string mainGradle, IEnumerable<GradleModule> modules, Dictionary<string, string> originalContentOfFiles)
    {
        try
        {
            // Both helpers add with Dictionary.Add, which throws if a path is already present, for
            // example a module manifest that is the build file already kept.
            await Task.WhenAll([KeepModuleFiles(originalContentOfFiles, projectDirectory, modules), KeepPropertiesFile(originalContentOfFiles, projectDirectory)]);
            await _fallbackService.GenerateFallbackProject(projectDirectory, workingDirectory, modules);
            var dependenciesGraph = await GenerateDependencyTree(projectDirectory, workingDirectory, ignoreFailedPackages, useGradleWrapper, mainGradle, modules, originalContentOfFiles, isFallback: true);
            // Every fallback tree is flagged as a partial result.
            dependenciesGraph.ForEach(x => x.IsPartialResult = true);
            return dependenciesGraph;
        }
        finally
        {
            var tasks = new List<Task>();
            foreach (var (key, value) in originalContentOfFiles)
            {
                tasks.Add(_fileSystem.WriteFileAsync(key, value));
            }
            await Task.WhenAll(tasks);
        }
    }

    private async Task ChangeTasksToUseDoLast(string path, string fileContent)
    {
        // Reassigns the local copy only; an empty preprocessor output leaves the file on disk
        // unchanged.
        fileContent = _deprecatedMethodsPreProcessor.PreProcess(fileContent);
        if (!fileContent.IsNullOrEmpty<char>())
        {
            await _fileSystem.WriteFileAsync(path, fileContent);
        }
    }

    private async Task KeepModuleFiles(IDictionary<string, string> originalFiles, string projectDirectory, IEnumerable<GradleModule> modules)
    {
        // Distinct keeps ToDictionary from throwing when modules share a manifest; two modules
        // with ManifestFile "build.gradle" give one read.
        var parallelTasks = modules
            .Select(module => Path.Combine(projectDirectory, module.ManifestFile))
            .Distinct()
            .ToDictionary(filePath => filePath, filePath => _fileSystem.ReadFileAsync(filePath));

        await Task.WhenAll(parallelTasks.Select(x => x.Value));

        // Result is read only after WhenAll has finished every read, so it doesn't block.
        parallelTasks.ForEach(t => originalFiles.Add(t.Key, t.Value.Result));
    }

    private async Task KeepPropertiesFile(IDictionary<string, string> originalFiles, string projectDirectory)
    {
        // Only the gradle.properties in the project root is saved, not one in the working
        // directory.
        var propertiesFile = Path.Combine(projectDirectory, "gradle.properties");
        if (_fileSystem.FileExists(propertiesFile))
        {
            originalFiles.Add(propertiesFile, await _fileSystem.ReadFileAsync(propertiesFile));
        }
    }

    private async Task KeepBuildFile(IDictionary<string, string> originalFiles, string fullFilePath)
    {
        if (!string.IsNullOrEmpty(fullFilePath) && _fileSystem.FileExists(fullFilePath))
        {
            originalFiles.Add(fullFilePath, await _fileSystem.ReadFileAsync(fullFilePath));
        }
    }

    private DependencyResolutionResult EndDependencyResolution()
    {
        // The tree format comes from the scan arguments read at construction.
        if (_scanArguments.ShouldUseNewTreeStructure)
        {
            return _dependencyResolutionService.EndDependencyResolution();
        }

        return _dependencyResolutionService.EndDependencyResolutionOldTree();

    }
}
