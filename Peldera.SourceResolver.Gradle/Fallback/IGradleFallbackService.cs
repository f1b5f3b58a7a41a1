/*
 * Contract for building a fallback project from a project directory, a working directory and its
 * Gradle modules, asynchronously.
 */
using Peldera.SourceResolver.Gradle.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Peldera.SourceResolver.Gradle.Fallback
{
    public interface IGradleFallbackService
    {
        Task GenerateFallbackProject(string projectDirectory, string workingDirectory, IEnumerable<GradleModule> modules);
    }
}
