/*
 * Contract for dropping dependency lines with unknown variables and for stripping braces from
 * ${...} references before parsing.
 */
using System.Collections.Generic;

namespace Peldera.SourceResolver.Gradle.Fallback.Templates
{
    public interface IDependenciesCleaner
    {
        IEnumerable<string> RemoveDependenciesWithUndefinedVariables(IEnumerable<string> dependencies, IDictionary<string, string> variables);
        string CleanBrackets(string fileContent);
    }
}
