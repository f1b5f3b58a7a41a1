/*
 * Turns the Gradle root project and its modules into tagged dependency results. The Gradle service
 * is called for the root first, then once per module in order. Each result is stamped with the
 * fallback flag and its build file. An install failure in a non-fallback run drops whatever was
 * collected and hands over to TryToFallback.
 */
using Peldera.SourceResolver.Gradle.Models;
using Peldera.SourceResolver.PackageManagersDomain.Exceptions;
using Peldera.SourceResolver.PackageManagersDomain.Models;

namespace Peldera.SourceResolver.Gradle;

public sealed partial class GradleDependencyResolver
{
    /// <summary>
    /// Resolves the root project, then each module, tagging every result with the fallback flag
    /// and its build file (mainGradle for the root). When Gradle fails outside the fallback, the
    /// fallback project is generated and resolved instead.
    /// </summary>
    private async Task<IEnumerable<DependencyServiceResolutionResult<IGradleTextTreeRow>>> GenerateDependencyTree(string projectDirectory, string workingDirectory, bool ignoreFailedPackages, bool useGradleWrapper, string mainGradle, IEnumerable<GradleModule> modules, Dictionary<string, string> originalContentOfFiles, bool isFallback = false)
    {
        // Results gathered here are discarded if the fallback takes over partway through the
        // modules.
        var results = new List<DependencyServiceResolutionResult<IGradleTextTreeRow>>();
        try
        {
            var rootResult = await _gradleService.ResolveDependencies(workingDirectory, ignoreFailedPackages, useGradleWrapper);
            results.Add(Tag(rootResult, isFallback, mainGradle));
            foreach (var module in modules)
            {
                // A failing module stops the loop, so later modules are not resolved in this run.
                var moduleResult = await _gradleService.ResolveModuleDependencies(workingDirectory, module.Name, ignoreFailedPackages, useGradleWrapper);
                results.Add(Tag(moduleResult, isFallback, module.ManifestFile));
            }
        }
        catch (InstallDependenciesFailureException e) when (!isFallback)
        {
            // The isFallback filter lets a failure during the fallback run propagate to the caller
            // instead of being caught again here.
            e.Log(_logger);
            _logger.Info("Gradle failed, resolving the fallback project");
            return await TryToFallback(projectDirectory, workingDirectory, ignoreFailedPackages, useGradleWrapper, mainGradle, modules, originalContentOfFiles);
        }

        return results;
    }

    /// <summary>
    /// Mutates the given result and returns that same object, so it can be added to the list in one
    /// expression.
    /// </summary>
    private static DependencyServiceResolutionResult<IGradleTextTreeRow> Tag(DependencyServiceResolutionResult<IGradleTextTreeRow> result, bool isFallback, string modulePath)
    {
        result.IsFallback = isFallback;
        result.ModulePath = modulePath;
        return result;
    }
}
