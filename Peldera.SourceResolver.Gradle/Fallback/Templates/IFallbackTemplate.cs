/*
 * Contract for rewriting a project's root and module build files from a template, given the
 * directories, the root file's content and the modules.
 */
using Peldera.SourceResolver.Gradle.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Peldera.SourceResolver.Gradle.Fallback.Templates
{
    public interface IFallbackTemplate
    {
        Task ApplyTemplate(string projectDirectory, string workingDirectory, string fileContent, IEnumerable<GradleModule> modules);
    }
}
