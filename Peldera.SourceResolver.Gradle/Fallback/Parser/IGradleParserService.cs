/*
 * Contract for turning Gradle script text into a root GradleNode tree.
 */
using Peldera.SourceResolver.Gradle.Fallback.Models;

namespace Peldera.SourceResolver.Gradle.Fallback.Parser
{
    public interface IGradleParserService
    {
        GradleNode Parse(string fileContent);
    }
}
