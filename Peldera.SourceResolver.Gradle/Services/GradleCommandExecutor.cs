/*
 * Runs Gradle through the shared command executor: checking that Gradle or its wrapper works,
 * choosing the Java home the wrapper needs, and running a dependencies task whose output is parsed
 * into tree rows. The wrapper check first makes the script executable and, in partial-results
 * mode, converts its line endings, then tries the version command up to three times with fallbacks
 * in between. Failed runs become PackageManagerException subtypes carrying the command, error and
 * output. User context and scan arguments are fetched once in the constructor and reused by every
 * call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Peldera.Logging.Abstractions;
using Peldera.Logging.Abstractions.Interfaces;
using Peldera.SourceResolver.CommandExecution;
using Peldera.SourceResolver.Gradle.PreRequisiteChecker;
using Peldera.SourceResolver.Gradle.Models;
using Peldera.SourceResolver.Infrastructure.FileSystem;
using Peldera.SourceResolver.Infrastructure.OperatingSystem;
using Peldera.SourceResolver.Infrastructure.ScanArgumentsConfiguration;
using Peldera.SourceResolver.Infrastructure.UserContextConfiguration;
using Peldera.SourceResolver.PackageManagersDomain.Exceptions;
using Peldera.SourceResolver.PackageManagersDomain;
using Peldera.SourceResolver.PackageManagersDomain.Models;

namespace Peldera.SourceResolver.Gradle.Services
{
    public sealed class GradleCommandExecutor : IGradleCommandExecutor
    {
        private readonly IGradlePreRequisiteCheckerFactory _preRequisitesFactory;
        private readonly IGradleTextTreeRow _gradleTextTreeRow;
        private readonly ICommandExecutor _commandExecutor;
        private readonly IScanArguments _scanArguments;
        private readonly IUserContext _userContext;
        private readonly IFileSystem _fileSystem;
        private readonly IOperatingSystemProvider _operatingSystemProvider;

        private readonly IExtendedLogger _logger;

        public GradleCommandExecutor(ICommandExecutor commandExecutor,
            IUserContextProvider userContextProvider,
            IScanArgumentsProvider scanArgumentsProvider,
            IGradleTextTreeRow gradleTextTreeRow,
            IExtendedLogger logger,
            IFileSystem fileSystem,
            IOperatingSystemProvider operatingSystemProvider,
            IGradlePreRequisiteCheckerFactory preRequisitesFactory = null)
        {
            _fileSystem = fileSystem;
            _operatingSystemProvider = operatingSystemProvider;
            _commandExecutor = commandExecutor;
            _gradleTextTreeRow = gradleTextTreeRow;
            _logger = logger;
            _userContext = userContextProvider.GetUserContext();
            _scanArguments = scanArgumentsProvider.GetScanArguments();

            // Override this for testing.
            _preRequisitesFactory = preRequisitesFactory ?? new GradlePreRequisiteCheckerFactory();
        }

        /// <summary>
        /// Without the wrapper, success of gradle --version decides the answer. With it, the script
        /// is prepared and the Java environment evaluated before the version check, so the check
        /// runs with the same JAVA_HOME logic used for dependency resolution.
        /// </summary>
        public async Task<bool> IsGradleInstalled(string workingDirectory, bool useWrapper)
        {
            if (!useWrapper)
            {
                return await _commandExecutor.IsCommandSuccessfullyExecuted(new CommandRequest(workingDirectory, "gradle --version"));
            }

            _logger.Debug("Checking if gradlew is available");

            var executionModule = await GetExecutionModule(workingDirectory);
            // Exceptions from the Java evaluation propagate from here, unlike failures of the
            // version check, which only yield false.
            IDictionary<string, string> envVars = await GetJavaEnvironmentForWrapperVersion(workingDirectory, useWrapper: true);

            return await EnsureGradleWrapperIsInstalled(workingDirectory, executionModule, envVars);
        }

        /// <summary>
        /// Trims the command, runs it with the given environment, and parses stdout with the
        /// configured excluded, included, dev and plugin scope lists; a non-zero exit is turned
        /// into an exception by ParseErrorResponse instead of being parsed.
        /// </summary>
        public async Task<DependencyServiceResolutionResult<IGradleTextTreeRow>> RunGradleDependenciesCommand(
            string workingDirectory, 
            string command, 
            bool ignoreFailedDependencies,
            IDictionary<string, string> envVars)
        {
            command = command.Trim();
            // Only the logged text has the proxy password masked; the real command is executed.
            _logger.Debug($"Running command: {MaskProxyPassword(command)}");

            var result = await _commandExecutor.ExecuteCommand(new CommandRequest(workingDirectory, command, envVars));
            if (result.ExitCode != 0)
            {
                throw ParseErrorResponse(result, workingDirectory, command);
            }

            try
            {
                return _gradleTextTreeRow.Parse(
                    result.Output, 
                    ignoreFailedDependencies, 
                    _scanArguments.GradleExcludedScopes,
                    _scanArguments.GradleIncludedScopes, 
                    _scanArguments.GradleDevDependenciesScopes, 
                    _scanArguments.GradlePluginDependenciesScopes);
            }
            catch (PrivateArtifactoryInaccessibleException e)
            {
                // A parse failure for an inaccessible private repository is enriched with the
                // command, its error and output and rethrown with throw;, which keeps the stack
                // trace.
                e.Error = result.Error;
                e.Command = command;
                e.Output = result.Output;
                e.ResolvingModuleType = ResolvingModuleType.Gradle;
                throw;
            }
        }

        /// <summary>
        /// Returns extra environment variables for the Gradle process, empty without the wrapper.
        /// With it, the wrapper's Gradle version and the Java version found via JAVA_HOME, or java
        /// on the PATH, decide whether JAVA_HOME must point to a Java 8 installation.
        /// </summary>
        public async Task<IDictionary<string, string>> GetJavaEnvironmentForWrapperVersion(string baseDirectory, bool useWrapper)
        {
            var envVars = new Dictionary<string, string>();
            if (!useWrapper)
            {
                return envVars;
            }

            var gradleVersion = GradleWrapperUtil.EvaluateGradleVersionInUse(baseDirectory);

            var currentJavaHome = Environment.GetEnvironmentVariable("JAVA_HOME");
            var javaCommand = GenerateJavaVersionCommand(currentJavaHome);

            // Throws PrerequisiteException when the java -version command exits non-zero.
            int javaVersion = await EvaluateJavaVersionInUse(baseDirectory, javaCommand);

            // No override when Gradle is at least MinGradleVersionForJavaAbove8 or Java is at most
            // Java8Version; only an older Gradle with newer Java gets JAVA_HOME_8.
            if (gradleVersion >= Constants.MinGradleVersionForJavaAbove8 || javaVersion <= Constants.Java8Version)
            {
                return envVars;
            }

            UpdateJavaHomeEnvVar(envVars);

            return envVars;
        }

        private static string MaskProxyPassword(string command)
        {
            // Example: -Dhttps.proxyPassword=abc becomes -Dhttps.proxyPassword=****; the optional
            // s also covers -Dhttp.proxyPassword.
            return Regex.Replace(command, @"(-Dhttps?\.proxyPassword=)\S+", "$1****");
        }

        /// <summary>
        /// AndroidX errors in stderr map to a prerequisite error with its own status, and any other
        /// failure to an install failure carrying command, directory, error and output; the
        /// exception is returned for the caller to throw.
        /// </summary>
        private static PackageManagerException ParseErrorResponse(CommandResult result, string workingDirectory, string command)
        {
            PackageManagerException packageManagerException;
            if (result.Error.Contains("'android.useAndroidX' property is not enabled") ||
                result.Error.Contains("androidx.annotation"))
            {
                packageManagerException = new PrerequisiteException("Missing android properties in file gradle.properties", ResolvingModuleType.Gradle, DependencyResolverStatus.GradleAndroidxDependencyError);
            }
            else
            {
                packageManagerException = new InstallDependenciesFailureException("Failed to resolve gradle dependencies", ResolvingModuleType.Gradle, $"{command} at {workingDirectory}", result.Error, result.Output);
            }
            return packageManagerException;
        }

        private Func<string, Task<CommandResult>> CheckWrapperVersion(string workingDirectory,
            IDictionary<string, string> environmentVariables)
        {
            // Binds directory and environment so each prerequisite only supplies the command text.
            return cmd =>
            {
                return _commandExecutor.ExecuteCommand(new CommandRequest(workingDirectory, cmd, environmentVariables));
            };
        }

        private async Task<string> GetExecutionModule(string workingDirectory)
        {
            var executionModule = GradleUtils.GetGradleExecutionModule(useWrapper: true);
            // GetFileName keeps only the last segment of the module name, and a null name becomes
            // an empty segment, so the path falls back to the working directory itself.
            await MakeFileExecutable(Path.Combine(workingDirectory, Path.GetFileName(executionModule ?? string.Empty)));
            await FixSource(workingDirectory, executionModule);
            return executionModule;
        }

        private async Task<int> EvaluateJavaVersionInUse(string baseDirectory,
            string command)
        {
            var result = await _commandExecutor.ExecuteCommand(
                new CommandRequest(baseDirectory, command));
            if (result.ExitCode != 0)
            {
                throw new PrerequisiteException($"Could not evaluate the Java version: {result.Error}", ResolvingModuleType.Gradle);
            }

            return GradleUtils.ParseJavaVersion(result);
        }

        /// <summary>
        /// Does nothing on Windows; elsewhere chmod u+x is attempted, and a failure is only logged
        /// as a warning, so the wrapper check still runs.
        /// </summary>
        private async Task MakeFileExecutable(string path)
        {
            if (_operatingSystemProvider.IsWindows())
            {
                return;
            }

            // Make file executable on *nix systems.
            var commandResult = await _commandExecutor.ExecuteCommand(new CommandRequest("./", $"chmod u+x \"{path}\""));
            if (commandResult.ExitCode != 0)
            {
                _logger.Warning($"Failed to make the file at \'{path}\' executable for user \'{_userContext.Username}\': {commandResult.Error}");
                return;
            }

            _logger.Debug($"Made the file {path} executable:{commandResult.Output}");
        }

        /// <summary>
        /// Rewrites the script with LF endings only when it exists and partial-results mode is on;
        /// a file without CRLF is left unwritten. A carriage return left at a line end would
        /// otherwise become part of each shell command.
        /// </summary>
        private async Task FixSource(string workDir, string executionModule)
        {
            var filePath = Path.Combine(workDir, executionModule);
            if (!_fileSystem.FileExists(filePath) || !_scanArguments.ShouldResolvePartialResults)
            {
                return;
            }

            var source = await _fileSystem.ReadFileAsync(filePath);

            var lfOnly = source.Replace("\r\n", "\n");
            if (source != lfOnly)
            {
                await _fileSystem.WriteFileAsync(filePath, lfOnly);
            }
        }

        /// <summary>
        /// Chains three runs of the wrapper's --version command. The first two count as failed only
        /// for download errors in partial-results mode; after the first its SwitchGradleDownloadUrl
        /// fallback is applied, after the second one built with the GRADLE_VERSION value. The third
        /// fails on any non-zero exit, and any exception, including the final
        /// PrerequisiteException, gives false.
        /// </summary>
        private async Task<bool> EnsureGradleWrapperIsInstalled(string workingDirectory,
            string executionModule,
            IDictionary<string, string> environmentVariables)
        {
            try
            {
                var getVersionCommand = $"{executionModule} --version";
                var gradleWrapperPreChecker = new GradlePreRequisiteChecker(
                    _preRequisitesFactory.Create(
                        command: getVersionCommand,
                        executeCommand: CheckWrapperVersion(workingDirectory, environmentVariables),
                        failCondition: WrapperDownloadFail,
                        fallback: new GradleWrapperFallbacks.SwitchGradleDownloadUrl(workingDirectory)),
                    _preRequisitesFactory.Create(
                        command: getVersionCommand,
                        executeCommand: CheckWrapperVersion(workingDirectory, environmentVariables),
                        failCondition: WrapperDownloadFail,
                        fallback: new GradleWrapperFallbacks.SwitchGradleDownloadUrl(workingDirectory, Environment.GetEnvironmentVariable("GRADLE_VERSION"))),
                    _preRequisitesFactory.Create(
                        command: getVersionCommand,
                        executeCommand: CheckWrapperVersion(workingDirectory, environmentVariables),
                        failCondition: output => output.ExitCode != 0,
                        fallback: null));
                // A first attempt that exits non-zero with any other error is not a failure under
                // WrapperDownloadFail, so the chain stops there and true is returned.
                await gradleWrapperPreChecker.Check();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Uses java from JAVA_HOME/bin when JAVA_HOME is set, otherwise bare java resolved through
        /// the PATH; example on Linux with JAVA_HOME=/opt/jdk: /opt/jdk/bin/java -version.
        /// </summary>
        private string GenerateJavaVersionCommand(string currentJavaHome)
        {
            var javaCommand = _operatingSystemProvider.IsWindows() ? "java.exe" : "java";
            if (currentJavaHome != null)
            {
                javaCommand = Path.Combine(currentJavaHome, "bin", javaCommand);
            }

            if (System.OperatingSystem.IsWindows())
            {
                // The quotes keep a path containing spaces as one argument.
                javaCommand = $"\"{javaCommand}\"";
            }

            return $"{javaCommand} -version";
        }

        /// <summary>
        /// Throws PrerequisiteException when JAVA_HOME_8 is blank or names a missing directory;
        /// otherwise sets JAVA_HOME only in the returned map, leaving the process environment
        /// untouched.
        /// </summary>
        private static void UpdateJavaHomeEnvVar(IDictionary<string, string> envVars)
        {
            var java8Home = Environment.GetEnvironmentVariable("JAVA_HOME_8");
            if (string.IsNullOrWhiteSpace(java8Home) || !Directory.Exists(java8Home))
            {
                throw new PrerequisiteException($"The Java 8 home path specified by the JAVA_HOME_8 environment variable is not valid: {java8Home}", ResolvingModuleType.Gradle);
            }

            envVars["JAVA_HOME"] = java8Home;
        }

        /// <summary>
        /// Counts as a download failure only with a non-zero exit, partial-results mode on, and
        /// stderr naming an empty zip, an unknown host or a missing file.
        /// </summary>
        private bool WrapperDownloadFail(CommandResult output)
        {
            return output.ExitCode != 0 && _scanArguments.ShouldResolvePartialResults &&
                   (output.Error.Contains("ZipException: zip file is empty")
                    || output.Error.Contains("UnknownHostException")
                    || output.Error.Contains("FileNotFoundException"));
        }
    }
}
