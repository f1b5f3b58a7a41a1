/*
 * Declares Gradle checks and resolutions. It covers presence in a directory and dependency results
 * for the root or one named module, optionally through the wrapper and tolerating failed
 * dependencies.
 */
using System.Threading.Tasks;
using Peldera.SourceResolver.Gradle.Models;
using Peldera.SourceResolver.PackageManagersDomain.Models;

namespace Peldera.SourceResolver.Gradle.Services
{
    public interface IGradleService
    {
        Task<bool> IsInstalled(string workingDirectory, bool useWrapper);

        Task<DependencyServiceResolutionResult<IGradleTextTreeRow>> ResolveDependencies(string workingDirectory, bool ignoreFailedDependencies, bool useWrapper = false);

        Task<DependencyServiceResolutionResult<IGradleTextTreeRow>> ResolveModuleDependencies(string workingDirectory, string moduleName, bool ignoreFailedDependencies, bool useWrapper = false);
    }
}
