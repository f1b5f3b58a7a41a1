/*
 * Runs full resolution for one working directory in a fixed order. It checks that node and
 * garvirio are installed, throwing PrerequisiteException if either is missing. It checks registry
 * reachability once, and that result picks the without-registry variant of both the install and
 * lock commands. When requested, it checks for lerna and runs its bootstrap before the optional
 * install. It then always writes the lock file and parses the listing into rows. No exception is
 * caught here, so the resolver decides whether to fall back.
 */
using Peldera.Infra;
using Peldera.Logging.Abstractions.Interfaces;
using Peldera.SourceResolver.Garvirio.Models;
using Peldera.SourceResolver.PackageManagersDomain;
using Peldera.SourceResolver.PackageManagersDomain.Exceptions;
using Peldera.SourceResolver.PackageManagersDomain.Models;

namespace Peldera.SourceResolver.Garvirio.Services;

/// <summary>
/// Full resolution: checks node and garvirio, bootstraps lerna when asked, installs when the
/// options say so, writes the lock file and lists the prod and dev trees from it.
/// </summary>
public sealed class GarvirioService : IGarvirioService
{
    private const string GarvirioPath = "garvirio";

    private readonly IGarvirioCommandExecutor _garvirioCommandExecutor;
    private readonly ILernaCommandExecutor _lernaCommandExecutor;
    private readonly IExtendedLogger _logger;

    public GarvirioService(IGarvirioCommandExecutor garvirioCommandExecutor, ILernaCommandExecutor lernaCommandExecutor,
        IExtendedLogger logger)
    {
        _garvirioCommandExecutor = garvirioCommandExecutor;
        _lernaCommandExecutor = lernaCommandExecutor;
        _logger = logger;
    }

    public async Task<DependencyServiceResolutionResult<GarvirioTextTreeRow>> ResolveDependencies(string workingDirectory,
        GarvirioResolveOptions resolveOptions)
    {
        Ensure.NotNullOrWhitespace(nameof(workingDirectory), workingDirectory);

        if (!await _garvirioCommandExecutor.IsNodeInstalled())
        {
            throw new PrerequisiteException("Node.js is not installed", ResolvingModuleType.Garvirio);
        }

        if (!await _garvirioCommandExecutor.IsGarvirioInstalled(GarvirioPath))
        {
            throw new PrerequisiteException("Garvirio is not installed", ResolvingModuleType.Garvirio);
        }

        // Computed once so the install and the lock file generation both use the same registry
        // choice.
        var registryUnreachable = await _garvirioCommandExecutor.IsRegistryUnreachable(workingDirectory);
        if (registryUnreachable)
        {
            _logger.Warning($"The configured registry is unreachable, using the public registry in {workingDirectory}");
        }

        // Lerna is checked only when UseLerna is set, and its bootstrap runs before any install or
        // lock file generation.
        if (resolveOptions.UseLerna)
        {
            if (!await _lernaCommandExecutor.IsInstalled())
            {
                throw new PrerequisiteException("Lerna is not installed", ResolvingModuleType.Garvirio);
            }

            await _lernaCommandExecutor.RunBootstrapCommand(workingDirectory, resolveOptions.LernaHoist);
        }

        if (resolveOptions.InstallDependencies)
        {
            // Skipped entirely when InstallDependencies is false; the lock file and listing still
            // follow.
            await (registryUnreachable
                ? _garvirioCommandExecutor.RunInstallCommandWithoutRegistry(GarvirioPath, workingDirectory, resolveOptions.ConfigFileFullPath)
                : _garvirioCommandExecutor.RunInstallCommand(GarvirioPath, workingDirectory, resolveOptions.ConfigFileFullPath));
        }

        // The listing reads only the lock file, and an install with package-lock=false writes none,
        // so the lock file is written in every case.
        await (registryUnreachable
            ? _garvirioCommandExecutor.GeneratePackageLockFileWithoutRegistry(GarvirioPath, workingDirectory, resolveOptions.ConfigFileFullPath)
            : _garvirioCommandExecutor.GeneratePackageLockFile(GarvirioPath, workingDirectory, resolveOptions.ConfigFileFullPath));

        // Parse drops missing or versionless packages, and direct dependencies get depth 1.
        return GarvirioTextTreeRow.Parse(await _garvirioCommandExecutor.GenerateDependencyTree(GarvirioPath, workingDirectory));
    }
}
