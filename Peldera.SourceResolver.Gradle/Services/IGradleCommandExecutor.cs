/*
 * Declares Gradle process operations. It checks that Gradle or its wrapper runs in a directory. It
 * runs a dependencies command with extra environment variables. It derives a Java environment for
 * the wrapper's version.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Peldera.SourceResolver.Gradle.Models;
using Peldera.SourceResolver.PackageManagersDomain.Models;

namespace Peldera.SourceResolver.Gradle.Services
{
    public interface IGradleCommandExecutor
    {
        Task<bool> IsGradleInstalled(string workingDirectory, bool useWrapper);

        Task<DependencyServiceResolutionResult<IGradleTextTreeRow>> RunGradleDependenciesCommand(string workingDirectory, string command, bool ignoreFailedDependencies, IDictionary<string, string> envVars);

        Task<IDictionary<string, string>> GetJavaEnvironmentForWrapperVersion(string baseDirectory, bool useWrapper);
    }
}
