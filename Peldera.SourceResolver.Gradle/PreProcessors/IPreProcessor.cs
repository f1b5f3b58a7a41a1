/*
 * Contract for a text-to-text pass applied to build file content before parsing.
 */
namespace Peldera.SourceResolver.Gradle.PreProcessors
{
    public interface IPreProcessor
    {
        string PreProcess(string fileContent);
    }
}
