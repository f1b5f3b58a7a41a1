/*
 * Contract for discovering a Gradle project's modules from its directory, a base path and a
 * settings path.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Peldera.SourceResolver.Gradle.Models;

namespace Peldera.SourceResolver.Gradle
{
    public interface IProjectBuilder
    {
        Task<IEnumerable<GradleModule>> GetProjectModules(string projectDirectory, string basePath, string settingsPath);
    }
}
