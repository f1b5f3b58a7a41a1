/*
 * Contract for reading a settings file's lines asynchronously and for finding a module's custom
 * build file name among those lines.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Peldera.SourceResolver.Gradle
{
    public interface IGradleSettingsFileReader
    {
        Task<IEnumerable<string>> ReadSettingsFileContent(string path);
        string GetModuleCustomBuildFileName(IEnumerable<string> settingsFileContent, string moduleName);
    }
}
