/*
 * Runs the lerna command line: a version check for availability and a bootstrap in a given
 * directory, optionally with --hoist, followed by any lerna additional arguments from scan
 * arguments captured at construction. Exit codes other than 0 and -1 become
 * InstallDependenciesFailureException.
 */
using Peldera.SourceResolver.CommandExecution;
using Peldera.SourceResolver.Infrastructure;
using Peldera.SourceResolver.Infrastructure.ScanArgumentsConfiguration;
using Peldera.SourceResolver.PackageManagersDomain;
using Peldera.SourceResolver.PackageManagersDomain.Exceptions;
using System.Threading.Tasks;

namespace Peldera.SourceResolver.Garvirio.Services;

public sealed class LernaCommandExecutor : ILernaCommandExecutor
{
    /// <summary>
    /// Resolved from the PATH; no configurable location is used.
    /// </summary>
    private const string LernaPath = "lerna";

    private readonly ICommandExecutor _commandExecutor;
    private readonly IScanArguments _scanArguments;

    public LernaCommandExecutor(ICommandExecutor commandExecutor, IScanArgumentsProvider scanArgumentsProvider)
    {
        _commandExecutor = commandExecutor;
        _scanArguments = scanArgumentsProvider.GetScanArguments();
    }

    public Task<bool> IsInstalled()
    {
        return _commandExecutor.IsCommandSuccessfullyExecuted(new CommandRequest($"{LernaPath} -v"));
    }

    public async Task RunBootstrapCommand(string workingDirectory, bool useHoistFlag)
    {
        // Additional arguments are looked up under the Lerna dependency type, not the Garvirio
        // one; when there are none, the command just gets a trailing space.
        _scanArguments.AdditionalScanArguments.TryGetValue(DependencyType.Lerna, out var additionalArgs);
        var bootstrapCommand = useHoistFlag ? $"{LernaPath} bootstrap --hoist" : $"{LernaPath} bootstrap";
        var installCommand = $"{bootstrapCommand} {additionalArgs}";
        var commandResult = await _commandExecutor.ExecuteCommand(new CommandRequest(workingDirectory, installCommand));

        // Both 0 and -1 count as success; any other code throws, and the exception carries the
        // full command, its error output and its standard output.
        if (commandResult.ExitCode != 0 && commandResult.ExitCode != -1)
        {
            throw new InstallDependenciesFailureException(
                $"Could not bootstrap lerna project with command `{installCommand}`",
                ResolvingModuleType.Garvirio,
                installCommand,
                commandResult.Error,
                commandResult.Output);
        }
    }
}
