/*
 * Reads a Gradle settings file as lines and extracts the custom build file names it assigns to
 * modules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Autofac.Features.Indexed;
using Peldera.SourceResolver.Gradle.PreProcessors;
using Peldera.SourceResolver.Infrastructure.FileSystem;

namespace Peldera.SourceResolver.Gradle
{
    public sealed class GradleSettingsFileReader : IGradleSettingsFileReader
    {
        private readonly IFileSystem _fileSystem;
        private readonly IPreProcessor _commentsPreprocessor;

        public GradleSettingsFileReader(IFileSystem fileSystem, IIndex<string, IPreProcessor> preProcessors)
        {
            _fileSystem = fileSystem;
            // The preprocessor is taken by key from the Autofac index, using the
            // CommentsPreProcessor type name as the key.
            _commentsPreprocessor = preProcessors[nameof(CommentsPreProcessor)];
        }

        public async Task<IEnumerable<string>> ReadSettingsFileContent(string path)
        {
            // A missing file yields an empty list, which module discovery treats as a project
            // without modules.
            if (_fileSystem.FileExists(path))
            {
                var content = await _fileSystem.ReadFileAsync(path);
                content = _commentsPreprocessor.PreProcess(content);
                // Splitting on '\n' alone leaves a trailing '\r' on Windows line endings;
                // ProjectBuilder strips it before matching.
                return content.Split('\n');
            }
            return new List<string>();
        }

        /// <summary>
        /// Takes the first project(':module').buildFileName line of the module and returns the text
        /// after the last '='; for "project(':app').buildFileName = 'app.gradle'" this gives
        /// "app.gradle". Returns an empty string when no line matches.
        /// </summary>
        public string GetModuleCustomBuildFileName(IEnumerable<string> settingsFileContent, string moduleName)
        {
            const string buildFileNameKey = ".buildFileName";
            // The pattern accepts single or double quotes and any number of leading colons, so
            // project(':app') and project("app") both match the module app.
            var buildFileName =
                (from line in settingsFileContent
                 where Regex.IsMatch(line, @"project\(['""]:*" + Regex.Escape(moduleName) + @"['""]\)") && line.Contains(buildFileNameKey)
                 select line.Split("=", StringSplitOptions.None).LastOrDefault()).FirstOrDefault();
            // Quotes are turned into spaces and trimmed, so 'app.gradle' and "app.gradle" both
            // give app.gradle.
            return buildFileName?.Replace('\'', ' ').Replace('"', ' ').Trim() ?? string.Empty;
        }
    }
}
