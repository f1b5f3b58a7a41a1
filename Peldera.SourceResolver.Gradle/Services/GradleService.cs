/*
 * Builds and runs Gradle dependency-tree commands for a project or one module. A public method
 * validates its inputs and picks the task name; the private ResolveDependencies then assembles the
 * command line from execution module, task, fixed flags, proxy arguments and any extra Gradle
 * arguments. It asks the executor for the Java environment and hands command and environment back
 * to the executor to run and parse.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Peldera.Infra;
using Peldera.SourceResolver.CommandExecution;
using Peldera.SourceResolver.Gradle.Proxy;
using Peldera.SourceResolver.Infrastructure;
using Peldera.SourceResolver.Infrastructure.ScanArgumentsConfiguration;
using Peldera.SourceResolver.Infrastructure.ScanConfiguration;
using Peldera.SourceResolver.Gradle.Models;
using Peldera.SourceResolver.PackageManagersDomain.Models;
using Peldera.SourceResolver.PackageManagersDomain.Services;

namespace Peldera.SourceResolver.Gradle.Services
{
    public sealed class GradleService : IGradleService
    {
        private readonly IGradleCommandExecutor _gradleCommandExecutor;
        private readonly IScanArguments _scanArguments;
        private readonly IGradleProxyBuilder _proxyBuilder;
        private readonly ISourceResolverConfiguration _sourceResolverConfiguration;

        public GradleService(IGradleCommandExecutor gradleCommandExecutor,
            IScanArgumentsProvider scanArgumentsProvider,
            ISourceResolverConfiguration sourceResolverConfiguration,
            IGradleProxyBuilder proxyBuilder)
        {
            _gradleCommandExecutor = gradleCommandExecutor;
            _scanArguments = scanArgumentsProvider.GetScanArguments();
            _sourceResolverConfiguration = sourceResolverConfiguration;
            _proxyBuilder = proxyBuilder;
        }

        public Task<bool> IsInstalled(string workingDirectory, bool useWrapper)
        {
            return _gradleCommandExecutor.IsGradleInstalled(workingDirectory, useWrapper);
        }

        public Task<DependencyServiceResolutionResult<IGradleTextTreeRow>> ResolveDependencies(string workingDirectory, bool ignoreFailedDependencies, bool useWrapper = false)
        {
            // Validates workingDirectory with Ensure before running the root dependencies task.
            Ensure.NotNullOrWhitespace(nameof(workingDirectory), workingDirectory);
            return ResolveDependencies(workingDirectory, useWrapper, "dependencies", ignoreFailedDependencies);
        }

        public Task<DependencyServiceResolutionResult<IGradleTextTreeRow>> ResolveModuleDependencies(string workingDirectory, string moduleName, bool ignoreFailedDependencies, bool useWrapper = false)
        {
            Ensure.NotNullOrWhitespace(nameof(workingDirectory), workingDirectory);
            Ensure.NotNullOrWhitespace(nameof(moduleName), moduleName);
            // Gradle's path syntax targets the module's own task, for example app:dependencies.
            return ResolveDependencies(workingDirectory, useWrapper, $"{moduleName}:dependencies", ignoreFailedDependencies);
        }

        private async Task<DependencyServiceResolutionResult<IGradleTextTreeRow>> ResolveDependencies(string workingDirectory, bool useWrapper, string dependenciesTaskName, bool ignoreFailedDependencies)
        {
            var execModule = GradleUtils.GetGradleExecutionModule(useWrapper);
            // With no extra Gradle arguments configured the out value stays null and interpolates
            // as nothing.
            _scanArguments.AdditionalScanArguments.TryGetValue(DependencyType.Gradle, out var additionalGradleArguments);
            var gradleArgs = GetGradleArguments();
            var proxy = _proxyBuilder.GetProxy(_scanArguments.Proxies);
            // Empty parts leave extra spaces inside the command, and RunGradleDependenciesCommand
            // trims only its ends; example: module, app:dependencies, -q --no-daemon, then two
            // trailing spaces from empty proxy and extras.
            var dependencyTreeRunCommand = $"{execModule} {dependenciesTaskName} {gradleArgs} {proxy} {additionalGradleArguments}";
            IDictionary<string, string> envVars = await _gradleCommandExecutor.GetJavaEnvironmentForWrapperVersion(workingDirectory, useWrapper);
            return await _gradleCommandExecutor.RunGradleDependenciesCommand(workingDirectory, dependencyTreeRunCommand, ignoreFailedDependencies, envVars);
        }

        private string GetGradleArguments()
        {
            // Example: without partial results the format gives -q --no-daemon plus a trailing
            // space, which Trim removes; with them -Dorg.gradle.jvmargs=-Xmx1g caps the Gradle JVM
            // heap at 1 GB.
            var gradleArguments = string.Format("-q --no-daemon {0}",
                _scanArguments.ShouldResolvePartialResults ? "-Dorg.gradle.jvmargs=-Xmx1g" : string.Empty).Trim();

            // When the configuration disables package-manager proxies, both proxy host properties
            // are appended without a value.
            if (_sourceResolverConfiguration.DisablePackageManagersProxy)
            {
                return gradleArguments + " -Dhttp.proxyHost -Dhttps.proxyHost";
            }

            return gradleArguments;
        }
    }
}
