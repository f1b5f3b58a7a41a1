/*
 * Resolves one package.json path into exactly one dependency resolution result for the scan. Both
 * public entry points run the same TryResolveDependencies inside a logging span and differ only in
 * the span name. TryResolveDependencies first resets the shared resolution service and records the
 * file, the module type and an in-progress status. It then gets a tree from the full service, or
 * from the fallback service when partial results are enabled and the full run throws a
 * PackageManagerException. The tree's rows are pushed into the resolution service, and any later
 * failure is recorded as a status and message instead of being thrown. EndDependencyResolution
 * then picks the new or old tree output from the scan arguments.
 */
using Autofac.Features.Indexed;
using Peldera.Infra;
using Peldera.Logging.Abstractions.Interfaces;
using Peldera.Logging.Apm.Extensions;
using Peldera.SourceResolver.Garvirio.Models;
using Peldera.SourceResolver.Garvirio.Services;
using Peldera.SourceResolver.Infrastructure.Diagnostics;
using Peldera.SourceResolver.Infrastructure.ScanArgumentsConfiguration;
using Peldera.SourceResolver.PackageManagersDomain;
using Peldera.SourceResolver.PackageManagersDomain.DependencyResolution;
using Peldera.SourceResolver.PackageManagersDomain.Exceptions;
using Peldera.SourceResolver.PackageManagersDomain.Models;
using Peldera.SourceResolver.PackageManagersDomain.TextTreeParser;

namespace Peldera.SourceResolver.Garvirio;

/// <summary>
/// Resolves one package.json into one result. The full service runs first; in partial-results
/// scans a package manager failure turns to the partial-result fallback service instead.
/// </summary>
public sealed class GarvirioDependencyResolver : IDependencyResolver
{
    /// <summary>
    /// Looked up by the service class name, so each registration key must match the nameof used
    /// below.
    /// </summary>
    private readonly IIndex<string, IGarvirioService> _garvirioServices;
    private readonly IDependencyResolutionService _dependencyResolutionService;
    private readonly IScanArguments _scanArguments;
    private readonly IExtendedLogger _logger;

    public GarvirioDependencyResolver(
        IIndex<string, IGarvirioService> garvirioServices,
        IScanArgumentsProvider scanArgumentsProvider,
        IDependencyResolutionService dependencyResolutionService,
        IExtendedLogger logger)
    {
        // Keyed, because the registrar's assembly scan also registers both services as the plain
        // interface.
        _garvirioServices = garvirioServices;
        // Scan arguments are read once per resolver instance and decide both the fallback and the
        // output shape.
        _scanArguments = scanArgumentsProvider.GetScanArguments();
        _dependencyResolutionService = dependencyResolutionService;
        _logger = logger;
    }

    /// <summary>
    /// Same work as ResolveDependenciesNewTree; only the span label differs.
    /// </summary>
    public Task<IEnumerable<DependencyResolutionResult>> ResolveDependencies(string baseDirectory, string relativeFilePath, ResolveOptions resolveOptions, IScanMetadataCollectionScope scope)
    {
        return _logger.CaptureSpanAsync($"File: {relativeFilePath}", () => TryResolveDependencies(scope, resolveOptions, baseDirectory, relativeFilePath), "GarvirioDependencyResolver: old tree");
    }

    public Task<IEnumerable<DependencyResolutionResult>> ResolveDependenciesNewTree(IScanMetadataCollectionScope scope, ResolveOptions resolveOptions, string baseDirectory, string relativeFilePath)
    {
        return _logger.CaptureSpanAsync($"File: {relativeFilePath}", () => TryResolveDependencies(scope, resolveOptions, baseDirectory, relativeFilePath), "GarvirioDependencyResolver: new tree");
    }

    private async Task<IEnumerable<DependencyResolutionResult>> TryResolveDependencies(IScanMetadataCollectionScope scope, ResolveOptions resolveOptions, string baseDirectory, string relativeFilePath)
    {
        // The argument checks and the cast come before any try block, so a failure there reaches
        // the caller instead of becoming a recorded status.
        using var internalScope = scope.StartNewScope(nameof(GarvirioDependencyResolver));
        Ensure.NotNullOrWhitespace(nameof(baseDirectory), baseDirectory);
        Ensure.NotNullOrWhitespace(nameof(relativeFilePath), relativeFilePath);
        Ensure.That($"Must be of type {typeof(GarvirioResolveOptions)}", resolveOptions is GarvirioResolveOptions);

        var garvirioResolveOptions = (GarvirioResolveOptions)resolveOptions;
        // The package manager runs beside the manifest; e.g. base /repo with a/package.json gives
        // the working directory /repo/a.
        var workingDirectory = Path.GetDirectoryName(Path.Combine(baseDirectory, relativeFilePath))!;

        // The resolution service keeps its state between calls, so the reset must come first,
        // before this file's name, module type and status are recorded.
        _dependencyResolutionService.ResetDependencyResolution();
        _dependencyResolutionService.SetPackageManagerFile(relativeFilePath);
        _dependencyResolutionService.SetResolvingModuleType(ResolvingModuleType.Package);
        _dependencyResolutionService.SetDependencyResolverStatus(DependencyResolverStatus.InProgress);

        try
        {
            DependencyServiceResolutionResult<GarvirioTextTreeRow> tree;
            try
            {
                tree = await _garvirioServices[nameof(GarvirioService)].ResolveDependencies(workingDirectory, garvirioResolveOptions);
            }
            catch (PackageManagerException e) when (_scanArguments.ShouldResolvePartialResults)
            {
                // Only reached in partial-results scans; otherwise the exception goes to the outer
                // PackageManagerException handler. If the fallback also throws, that exception
                // goes to the outer handlers as well.
                e.Log(_logger);
                tree = await _garvirioServices[nameof(GarvirioPartialResultFallbackService)].ResolveDependencies(workingDirectory, garvirioResolveOptions);
            }

            // The fallback service marks its results IsFallback, so a tree from the fallback is
            // reported as FallbackSuccess.
            _dependencyResolutionService.SetDependencyResolverStatus(tree.IsFallback ? DependencyResolverStatus.FallbackSuccess : DependencyResolverStatus.Success);
            // Feeds the rows, whose Hierarchy gives each row's depth, into the resolution service.
            TextTreeDependencyResolver<GarvirioTextTreeRow>.ResolveTreeDependencies(tree, _dependencyResolutionService);
        }
        catch (PackageManagerException e)
        {
            e.Log(_logger);
            // Keeps the status the exception carries instead of a generic error.
            _dependencyResolutionService.SetDependencyResolverStatus(e.Status);
            _dependencyResolutionService.SetMessage($"Garvirio package manager failed - {e.Message}");
        }
        catch (Exception e)
        {
            _logger.Error("GarvirioDependencyResolver failed.", e);
            // Any other failure, including one while pushing the tree into the service, is
            // reported as RuntimeError.
            _dependencyResolutionService.SetDependencyResolverStatus(DependencyResolverStatus.RuntimeError);
            _dependencyResolutionService.SetMessage($"GarvirioDependencyResolver failed - {e.Message}");
        }

        // Past the argument checks, every outcome ends here with a single result.
        return new[] { EndDependencyResolution() };
    }

    private DependencyResolutionResult EndDependencyResolution()
    {
        // The output shape comes from the scan arguments, not from which entry point was called.
        if (_scanArguments.ShouldUseNewTreeStructure)
        {
            return _dependencyResolutionService.EndDependencyResolution();
        }

        return _dependencyResolutionService.EndDependencyResolutionOldTree();
    }
}
