/*
 * Wraps the garvirio command line. Each public install, lock-file and tree operation first runs
 * "garvirio --version" and picks the version-6 or version-7+ command template from the result.
 * Templates fill {0} with an optional --userconfig flag, then get the garvirio additional
 * arguments appended from scan arguments captured at construction, and run in the given directory
 * through ExecuteGarvirioCommand. Nonzero exit codes are mapped to domain exceptions. Registry
 * reachability is checked by reading the configured registry and sending it a HEAD request.
 */
using System;
using System.Net;
using RestSharp;
using Peldera.Infra;
using Peldera.SourceResolver.CommandExecution;
using Peldera.SourceResolver.Infrastructure;
using Peldera.SourceResolver.Garvirio.Models;
using Peldera.SourceResolver.Infrastructure.ScanArgumentsConfiguration;
using System.Text.RegularExpressions;
using System.Linq;
using Peldera.Logging.Abstractions.Interfaces;
using Peldera.SourceResolver.PackageManagersDomain;
using Peldera.SourceResolver.PackageManagersDomain.Exceptions;
using Peldera.SourceResolver.PackageManagersDomain.Services;
using IRestClient = Peldera.SourceResolver.Infrastructure.HttpRequests.IRestClient;

namespace Peldera.SourceResolver.Garvirio.Services;

/// <summary>
/// Picks garvirio 6 or garvirio 7+ command variants by querying the installed garvirio version on each call.
/// </summary>
public class GarvirioCommandExecutor : IGarvirioCommandExecutor
{
    /// <summary>
    /// Every format template in this class has one {0} slot, which receives the configuration file
    /// flag or an empty string.
    /// </summary>
    private const string CreatePackageLockFileFormatGarvirio6 = "install --package-lock-only {0}";

    private const string CreatePackageLockFileFormatNoRegistryGarvirio6 =
        "install --reg=false --package-lock-only {0}";

    private const string InstallDependenciesCommandFormatGarvirio6 = "install --ignore-scripts {0}";

    private const string InstallDependenciesCommandFormatNoRegistryGarvirio6 =
        "install --reg=false --ignore-scripts {0}";

    private const string CreateDevDependencyTreeJsonGarvirio6 = "ls --dev --all --json --package-lock";
    private const string CreateProdDependencyTreeJsonGarvirio6 = "ls --prod --all --json --package-lock";

    // Garvirio 7

    private const string CreatePackageLockFileFormat =
        "install --package-lock-only --legacy-peer-deps --ignore-scripts {0}";

    /// <summary>
    /// The "no registry" variants for garvirio 7+ point at the public garvirio registry, while garvirio 6 variants
    /// pass --reg=false instead.
    /// </summary>
    private const string CreatePackageLockFileFormatNoRegistry =
        "install --package-lock-only --legacy-peer-deps --ignore-scripts --registry='https://registry.npmjs.org/' {0}";

    private const string InstallDependenciesCommandFormat = "install --legacy-peer-deps --ignore-scripts {0}";
    private const string InstallDependenciesCommandFormatNoRegistry = "install --legacy-peer-deps --ignore-scripts --registry='https://registry.npmjs.org/' {0}";

    private const string CreateDevDependencyTreeJson =
        "ls --package-lock-only --legacy-peer-deps --json --all --include dev";

    private const string CreateProdDependencyTreeJson =
        "ls --package-lock-only --legacy-peer-deps --json --all --omit dev";

    private const string GetConfiguredRegistry = "garvirio config get registry";
    /// <summary>
    /// Group 1 captures the host named in a git lookup failure; the next pattern captures the URL
    /// from a failed request.
    /// </summary>
    private const string PrivateArtifactoryGitNotFoundErrorRegex = @"fatal: unable to look up (.*?) \(port";
    private const string PrivateArtifactoryNotFoundErrorRegex = @"request to (.*?) failed, reason:";

    private readonly ICommandExecutor _commandExecutor;
    private readonly IJsonFileParser _jsonParser;
    private readonly IRestClient _restClient;
    private readonly IExtendedLogger _logger;
    private readonly IScanArguments _scanArguments;

    public GarvirioCommandExecutor(ICommandExecutor commandExecutor,
        IScanArgumentsProvider scanArgumentsProvider,
        IJsonFileParser jsonParser, IRestClient restClient, IExtendedLogger logger)
    {
        _commandExecutor = commandExecutor;
        _jsonParser = jsonParser;
        _restClient = restClient;
        _logger = logger;
        // Scan arguments are read once here, so later changes to the provider are not seen by this
        // instance.
        _scanArguments = scanArgumentsProvider.GetScanArguments();
    }

    public Task<bool> IsNodeInstalled()
    {
        return _commandExecutor.IsCommandSuccessfullyExecuted(new CommandRequest("node --version"));
    }

    public Task<bool> IsGarvirioInstalled(string garvirioPath)
    {
        return _commandExecutor.IsCommandSuccessfullyExecuted(new CommandRequest($"{garvirioPath} --version"));
    }

    /// <summary>
    /// Always queries the "garvirio" command on the PATH, whatever garvirioPath the caller uses
    /// elsewhere, and is run again on every call.
    /// </summary>
    public async Task<bool> IsGarvirio6Installed()
    {
        var processResult = await _commandExecutor.ExecuteCommand(new CommandRequest("garvirio --version"));

        // Takes the text before the first dot: "6.14.4" gives 6, which counts as version 6, while
        // "8.1.0" gives 8. int.Parse throws FormatException if that text is not a plain integer.
        var major = int.Parse(processResult.Output.Split('.')[0]);

        return major <= 6;
    }

    public async Task<bool> GetPackageLockConfigValue(string garvirioPath, string dirPath)
    {
        // Runs in dirPath so that a project-level configuration can affect the value.
        var configGetPackageLockResult = await ExecuteGarvirioCommand(garvirioPath, dirPath, "config get package-lock");

        if (configGetPackageLockResult.ExitCode != 0)
        {
            throw new PrerequisiteException("Could not get package-lock config value",
                ResolvingModuleType.Garvirio,
                garvirioPath + " config get package-lock",configGetPackageLockResult.Error,
                configGetPackageLockResult.Output);
        }

        // Only "true", in any case, yields true; any other output yields false.
        return configGetPackageLockResult.Output.ToLower() == "true";
    }

    /// <summary>
    /// Creates only the lock file, without installing packages; version 7+ also passes
    /// --legacy-peer-deps and --ignore-scripts.
    /// </summary>
    public async Task GeneratePackageLockFile(string garvirioPath, string dirPath, string? configFilePath = null)
    {
        if (await IsGarvirio6Installed())
        {
            await GeneratePackageLockFile(garvirioPath, dirPath, CreatePackageLockFileFormatGarvirio6, configFilePath);
        }
        else
        {
            await GeneratePackageLockFile(garvirioPath, dirPath, CreatePackageLockFileFormat, configFilePath);
        }
    }

    /// <summary>
    /// Same as GeneratePackageLockFile but with the no-registry templates: --reg=false for version
    /// 6 and an explicit registry for 7+.
    /// </summary>
    public async Task GeneratePackageLockFileWithoutRegistry(string garvirioPath, string dirPath, string? configFilePath = null)
    {
        if (await IsGarvirio6Installed())
        {
            await GeneratePackageLockFile(garvirioPath, dirPath, CreatePackageLockFileFormatNoRegistryGarvirio6, configFilePath);
        }
        else
        {
            await GeneratePackageLockFile(garvirioPath, dirPath, CreatePackageLockFileFormatNoRegistry, configFilePath);
        }
    }

    /// <summary>
    /// Both versions pass --ignore-scripts, so package lifecycle scripts are not run during the
    /// install.
    /// </summary>
    public async Task RunInstallCommand(string garvirioPath, string dirPath, string? configFilePath = null)
    {
        if (await IsGarvirio6Installed())
        {
            await RunInstallCommand(garvirioPath, dirPath, InstallDependenciesCommandFormatGarvirio6, configFilePath);
        }
        else
        {
            await RunInstallCommand(garvirioPath, dirPath, InstallDependenciesCommandFormat, configFilePath);
        }
    }

    public async Task RunInstallCommandWithoutRegistry(string garvirioPath, string dirPath, string? configFilePath = null)
    {
        if (await IsGarvirio6Installed())
        {
            await RunInstallCommand(garvirioPath, dirPath, InstallDependenciesCommandFormatNoRegistryGarvirio6, configFilePath);
        }
        else
        {
            await RunInstallCommand(garvirioPath, dirPath, InstallDependenciesCommandFormatNoRegistry, configFilePath);
        }
    }

    /// <summary>
    /// Builds one tree from two ls runs, dev first and then prod. The version is queried before
    /// each run.
    /// </summary>
    public async Task<GarvirioListResult?> GenerateDependencyTree(string garvirioPath, string dirPath)
    {
        Ensure.NotNullOrWhitespace(nameof(dirPath), dirPath);

        GarvirioListResult? devDependencies;

        if (await IsGarvirio6Installed())
        {
            devDependencies = await GetDependencies(garvirioPath, dirPath, CreateDevDependencyTreeJsonGarvirio6);
        }
        else
        {
            devDependencies = await GetDependencies(garvirioPath, dirPath, CreateDevDependencyTreeJson);
        }

        GarvirioListResult? dependencies;

        if (await IsGarvirio6Installed())
        {
            dependencies = await GetDependencies(garvirioPath, dirPath, CreateProdDependencyTreeJsonGarvirio6);
        }
        else
        {
            dependencies = await GetDependencies(garvirioPath, dirPath, CreateProdDependencyTreeJson);
        }

        // Dev entries are marked Dev and added only when the prod tree lacks that key. For
        // example, dev {a, b} and prod {b, c} give {b (prod), c, a (dev)}, so a package in both
        // keeps its prod entry.
        if (devDependencies?.Dependencies != null)
        {
            foreach (var (key, value) in devDependencies.Dependencies)
            {
                value.Dev = true;

                dependencies!.Dependencies.TryAdd(key, value);
            }
        }

        return dependencies;
    }

    // Will be true if HTTP of the configure registry does not return OK
    public async Task<bool> IsRegistryUnreachable(string dirPath)
    {
        // A null or empty registry counts as reachable, and that includes the case where the
        // config command failed.
        string? registry = await GetRegistryInUse(dirPath);

        return !string.IsNullOrEmpty(registry) && RegistryIsUnreachable(registry);
    }

    private async Task<string?> GetRegistryInUse(string dirPath)
    {
        // Runs "garvirio config get registry" directly, not through a caller-supplied garvirio
        // path.
        var result = await _commandExecutor.ExecuteCommand(new CommandRequest(dirPath, GetConfiguredRegistry));

        if (result.ExitCode == 0)
        {
            return result.Output.ToLower();
        }

        _logger.Error($"Failed to execute GARVIRIO command `{GetConfiguredRegistry}` in {nameof(dirPath)}={dirPath}");

        // Failure is logged and reported as an empty string, which IsRegistryUnreachable treats as
        // reachable.
        return string.Empty;
    }

    private bool RegistryIsUnreachable(string url)
    {
        // A HEAD request fetches only the status. Any status other than 200, redirects included,
        // counts as unreachable.
        var request = new RestRequest(url, Method.HEAD);

        try
        {
            var response = _restClient.Execute(request);

            return response.StatusCode != HttpStatusCode.OK;
        }
        catch (WebException)
        {
            // Only WebException is turned into "unreachable"; other exceptions from the client
            // propagate.
            return true;
        }
    }

    /// <summary>
    /// A null or empty path gives no flag. Otherwise the flag ends with a space, so "install
    /// --ignore-scripts {0}" with path cfg becomes install --ignore-scripts --userconfig "cfg" .
    /// </summary>
    private string GenerateGarvirioInstallCommand(string installDependenciesCommandFormat, string? configFilePath = null)
    {
        string configurationFileFlag = "";

        if (!configFilePath.IsNullOrEmpty())
        {
            configurationFileFlag += $"--userconfig \"{configFilePath}\" ";
        }

        return string.Format(installDependenciesCommandFormat, configurationFileFlag);
    }

    private Task<CommandResult> ExecuteGarvirioCommand(string garvirioPath, string workingDirectory, string args)
    {
        _logger.Info($"Executing `{garvirioPath} {args}` in {nameof(workingDirectory)}={workingDirectory}");

        return _commandExecutor.ExecuteCommand(new CommandRequest(workingDirectory, garvirioPath + " " + args));
    }

    /// <summary>
    /// Unlike GenerateGarvirioInstallCommand, only null gives an empty flag, and the flag has no
    /// trailing space.
    /// </summary>
    private static string GenerateConfigurationFileFlag(string? configFilePath = null)
    {
        if (configFilePath == null)
        {
            return "";
        }

        return $"--userconfig \"{configFilePath}\"";
    }

    /// <summary>
    /// The git lookup pattern is tried first and the request pattern second. If neither matches,
    /// the result is a generic InstallDependenciesFailureException.
    /// </summary>
    private static Exception ParseCreatePackageLockFileError(CommandResult processOutput,
        string createPackageLockFileFormat) 
    {
        var match = Regex.Match(processOutput.Error, PrivateArtifactoryGitNotFoundErrorRegex);

        if (!match.Success)
        {
            match = Regex.Match(processOutput.Error, PrivateArtifactoryNotFoundErrorRegex);

            if (!match.Success)
            {
                return new InstallDependenciesFailureException("Failed to create package lock file",
                    ResolvingModuleType.Garvirio,
                    createPackageLockFileFormat,
                    processOutput.Error,
                    processOutput.Output);
            }
        }

        // Regex.Match returns only the first match, and group 1 is not repeated, so the message
        // names a single host.
        var artifactoryNames = match.Groups[1].Captures.Select(x => $"Can't access host: {x.Value}");

        return new PrivateArtifactoryInaccessibleException($"{"Failed to create package lock file"} {Environment.NewLine} {string.Join(Environment.NewLine, artifactoryNames)}",
            ResolvingModuleType.Garvirio,
            createPackageLockFileFormat,
            processOutput.Error,
            processOutput.Output);
    }

    private async Task<GarvirioListResult?> GetDependencies(string garvirioPath, string dirPath, string commandToExecute)
    {
        // The caller passes a full ls argument string; no configuration flag or additional
        // arguments are added here.
        var processOutput = await ExecuteGarvirioCommand(garvirioPath, dirPath, commandToExecute);

        // garvirio ls exits with 1 on problems like missing or extraneous packages but still prints
        // JSON, so 1 is parsed rather than failing.
        if (processOutput.ExitCode != 0 && processOutput.ExitCode != 1)
        {
            throw new BuildDependenciesHierarchyException("Failed to generate garvirio dependency tree",
                ResolvingModuleType.Garvirio,
                commandToExecute,
                processOutput.Error,
                processOutput.Output);
        }

        // The parser's result is returned unchanged, so callers must handle a null result.
        return _jsonParser.ParseString<GarvirioListResult>(processOutput.Output);
    }

    private async Task GeneratePackageLockFile(string garvirioPath, string dirPath, string createPackageLockFileFormat,
        string? configFilePath)
    {
        // The flag is inserted at {0}, leaving the additional arguments to follow at the end.
        var installCommand = string.Format(createPackageLockFileFormat, GenerateConfigurationFileFlag(configFilePath));

        // When there are no garvirio additional arguments, additionalArgs stays null and the
        // interpolation below just leaves a trailing space.
        _scanArguments.AdditionalScanArguments.TryGetValue(DependencyType.Garvirio, out var additionalArgs);

        var fullInstallCommand = $"{installCommand} {additionalArgs}";

        var processOutput = await ExecuteGarvirioCommand(garvirioPath, dirPath, fullInstallCommand);

        if (processOutput.ExitCode != 0)
        {
            // The exception carries the format template rather than the expanded command that was
            // run.
            throw ParseCreatePackageLockFileError(processOutput, createPackageLockFileFormat);
        }
    }

    private async Task RunInstallCommand(string garvirioPath, string dirPath, string installDependenciesCommandFormat,
        string? configFilePath)
    {
        Ensure.NotNullOrWhitespace(nameof(dirPath), dirPath);

        // Goes through GenerateGarvirioInstallCommand, so an empty config path adds no flag here.
        var installCommand = GenerateGarvirioInstallCommand(installDependenciesCommandFormat, configFilePath);

        _scanArguments.AdditionalScanArguments.TryGetValue(DependencyType.Garvirio, out var additionalArgs);

        var fullInstallCommand = $"{installCommand} {additionalArgs}";

        var processOutput = await ExecuteGarvirioCommand(garvirioPath, dirPath, fullInstallCommand);

        // Exit code 1 is tolerated as well as 0, as with ls; other codes throw, with the full
        // command line recorded.
        if (processOutput.ExitCode != 0 && processOutput.ExitCode != 1)
        {
            throw new InstallDependenciesFailureException("Could not install dependencies in GarvirioService",
                ResolvingModuleType.Garvirio,
                garvirioPath + " " + fullInstallCommand,
                processOutput.Error,
                processOutput.Output);
        }
    }
}
