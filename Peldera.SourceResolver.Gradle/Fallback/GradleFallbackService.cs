/*
 * Prepares a working directory for a template-generated fallback Gradle project.
 * GenerateFallbackProject reads build.gradle from the working directory and strips proxy lines
 * from gradle.properties. It then hands the joined build file content and the modules to one of
 * two templates: the Android template if any build.gradle line contains "android", otherwise the
 * common template. Both templates are resolved by key from an Autofac IIndex in the constructor
 * and reused for every call.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autofac.Features.Indexed;
using Peldera.SourceResolver.Gradle.Fallback.Templates;
using Peldera.SourceResolver.Gradle.Models;
using Peldera.SourceResolver.Infrastructure.FileSystem;

namespace Peldera.SourceResolver.Gradle.Fallback
{
    public sealed class GradleFallbackService : IGradleFallbackService
    {
        private readonly IFileSystem _fileSystem;
        private readonly IFallbackTemplate _commonTemplate;
        private readonly IFallbackTemplate _androidTemplate;

        /// <summary>
        /// Both templates are looked up once here by the keys "CommonTemplate" and
        /// "AndroidTemplate", so every later call uses the same two instances.
        /// </summary>
        public GradleFallbackService(
            IIndex<string, IFallbackTemplate> fallbackTemplates,
            IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
            _commonTemplate = fallbackTemplates["CommonTemplate"];
            _androidTemplate = fallbackTemplates["AndroidTemplate"];
        }

        public async Task GenerateFallbackProject(string projectDirectory, string workingDirectory, IEnumerable<GradleModule> modules)
        {
            var filePath = Path.Combine(workingDirectory, "build.gradle");
            var propertiesFile = Path.Combine(workingDirectory,
                "gradle.properties");
            // The build file is read only once. Its lines are joined with '\n' into the content
            // handed to the template, and they are also scanned line by line by IsAndroidProject.
            var fileLines = await _fileSystem.ReadAllLinesAsync(filePath);
            var fileContent = string.Join('\n', fileLines);
            // The properties file is rewritten before a template is chosen, so it is changed
            // whichever template runs.
            await RemoveProxyFromPropertiesFile(propertiesFile);

            if (IsAndroidProject(fileLines))
            {
                await _androidTemplate.ApplyTemplate(projectDirectory, workingDirectory, fileContent, modules);
                return;
            }

            await _commonTemplate.ApplyTemplate(projectDirectory, workingDirectory, fileContent, modules);
        }

        /// <summary>
        /// Drops every line whose lowercased text contains "proxy", for example
        /// "systemProp.https.proxyHost=...". If the file does not exist, nothing happens. If the
        /// file exists, it is written back even when no line matched.
        /// </summary>
        private async Task RemoveProxyFromPropertiesFile(string propertiesFile)
        {
            if (_fileSystem.FileExists(propertiesFile))
            {
                var propertiesFileLines = await _fileSystem.ReadAllLinesAsync(propertiesFile);
                propertiesFileLines = propertiesFileLines.Where(x => !x.ToLower().Contains("proxy"));
                await _fileSystem.WriteLinesAsync(propertiesFile, propertiesFileLines);
            }
        }

        /// <summary>
        /// This is a case-sensitive substring test on each line. A plugin id such as
        /// "com.android.application" selects the Android template, but a line containing only
        /// "Android" does not.
        /// </summary>
        private static bool IsAndroidProject(IEnumerable<string> fileContent)
        {
            return fileContent.Any(lineContent => lineContent.Contains("android"));
        }
    }
}
