/*
 * Discovers the submodules declared in a Gradle settings file and finds each one's build file.
 * GetProjectModules reads the settings lines and follows every line starting with include across
 * continuation lines. It splits out the quoted module names and maps aliases set by
 * findProject(...).name back to project paths. AddModule resolves a build file for each name
 * through GetBuildFile, which tries build.gradle and build.gradle.kts under the module's directory
 * and falls back to a buildFileName from the settings file. A module is kept only if that file
 * exists on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Peldera.Infra;
using Peldera.Logging.Abstractions.Interfaces;
using Peldera.SourceResolver.Gradle.Models;
using Peldera.SourceResolver.Infrastructure.FileSystem;

namespace Peldera.SourceResolver.Gradle
{
    public sealed class ProjectBuilder : IProjectBuilder
    {
        /// <summary>
        /// The greedy group spans from the first to the last single quote on a line, so several
        /// names in one include come back as one comma-separated match.
        /// </summary>
        private const string RegexModuleExtractor = @"(\'(.*)\')";
        private const string RegexModuleExtractorQuotes = @"(\""(.*)\"")";
        private const string RegexModulePathExtractorByAliasTemplate = @"findProject\(':(?<path>.*)'\).name\s*=\s*'{0}'";
        /// <summary>
        /// For findProject(':libs:core').name = 'core-lib', group 1 is libs and group 2 is
        /// core-lib.
        /// </summary>
        private const string RegexModuleAliasExtractor = @"findProject\(':*(.*):.*'\).name\s*=\s*'(.*)'";
        private const string RegexIncludeFlatModule = @"includeFlat\s.*['""]({0})['""].*";

        private readonly IGradleSettingsFileReader _settingsFileReader;
        private readonly IFileSystem _fileSystem;
        private readonly IExtendedLogger _logger;
        private readonly Regex _regexModuleExtractor;
        private readonly Regex _regexModuleExtractorQuotes;

        public ProjectBuilder(
            IGradleSettingsFileReader settingsFileReader,
            IFileSystem fileSystem,
            IExtendedLogger logger)
        {
            this._settingsFileReader = settingsFileReader;
            this._fileSystem = fileSystem;
            this._logger = logger;

            this._regexModuleExtractor = new Regex(RegexModuleExtractor, RegexOptions.Compiled);
            this._regexModuleExtractorQuotes = new Regex(RegexModuleExtractorQuotes, RegexOptions.Compiled);
        }

        public async Task<IEnumerable<GradleModule>> GetProjectModules(
            string projectDirectory,
            string basePath,
            string settingsPath)
        {
            this._logger.Debug($"Settings file: {settingsPath}");

            // Without a settings path there is nothing to read, and the method returns no modules.
            var settingsFileContent = string.IsNullOrEmpty(settingsPath)
                ? new List<string>()
                : (await this._settingsFileReader.ReadSettingsFileContent(Path.Combine(projectDirectory, settingsPath))).ToList();

            var modulesData = new List<GradleModule>();
            if (!settingsFileContent.Any())
                return modulesData;

            // Only lines starting exactly with include count, which also takes in includeFlat
            // lines; indented lines are skipped.
            var includeLinesIndex = settingsFileContent
                .Select((value, index) => new {value, index})
                .Where(elem => elem.value.StartsWith("include")).Select(c => c.index);

            var findProjectLines =
                settingsFileContent.Where(line => line.StartsWith("findProject"));

            foreach (var startIndex in includeLinesIndex)
            {
                var multiLineCounter = 0;
                do
                {
                    var currentLine = settingsFileContent[startIndex + multiLineCounter].Replace("\r", string.Empty);

                    var innerMatches = this._regexModuleExtractor.Matches(currentLine)
                        .Concat(this._regexModuleExtractorQuotes.Matches(currentLine))
                        .Where(m => m.Success)
                        .ToList();

                    if (innerMatches.Any())
                    {
                        // The quoted span is stripped of quotes and colons and split on commas;
                        // for include ':a', ':b' the match ':a', ':b' yields the names a and b.
                        foreach (var name in innerMatches.First().Value.Replace("\"", string.Empty).Trim('\'').TrimStart(':').Trim(' ').Split(',').Select(c => c.Trim(" ':'".ToCharArray())).ToList())
                        {
                            // A findProject line whose project path is the name replaces it with the alias
                            // path, joining the parent path and alias with ':'.
                            var matchValue = Regex.Match(findProjectLines.FirstOrDefault(line => Regex.IsMatch(line, @"findProject\(':*" + Regex.Escape(name) + @"'\)")) ?? string.Empty, RegexModuleAliasExtractor);
                            if (matchValue.Success)
                            {
                                // A path without an inner colon leaves group 1 empty and the alias
                                // alone is used; findProject(':libs:core').name = 'core-lib' gives
                                // libs:core-lib.
                                var currName = matchValue.Groups[1].Value.IsNullOrEmpty() ? matchValue.Groups[2].Value ?? "" : matchValue.Groups[1].Value + ":" + matchValue.Groups[2].Value;
                                this.AddModule(projectDirectory, basePath, settingsFileContent, currName, modulesData);
                            }
                            else
                            {
                                this.AddModule(projectDirectory, basePath, settingsFileContent, name, modulesData);
                            }
                        }
                    }

                    // Stops at the file's last line so the lookahead below stays in range.
                    if (settingsFileContent.Count - 1 == startIndex + multiLineCounter) break;

                    var nextChar = settingsFileContent[startIndex + multiLineCounter + 1].Replace("\r", string.Empty).TrimStart(" \r\n\t".ToCharArray()).FirstOrDefault();
                    // A next line whose first non-blank character is a quote or comma continues
                    // the include, as when 'b' sits alone on the line after include 'a',.
                    var hasMoreLines = "\"',".ToCharArray().Contains(nextChar);
                    if (hasMoreLines)
                        multiLineCounter++;
                    else
                        break;
                } while (true);
            }
            return modulesData;
        }

        private void AddModule(string projectDirectory, string basePath, IEnumerable<string> settingsFileContent, string moduleName, ICollection<GradleModule> modules)
        {
            // The found build file is checked against the disk, so a name without an existing
            // build file is dropped silently.
            var buildFile = this.GetBuildFile(settingsFileContent, projectDirectory, basePath, moduleName);
            var buildFilePath = Path.Combine(projectDirectory, buildFile);
            if (this._fileSystem.FileExists(buildFilePath))
                modules.Add(new GradleModule(moduleName, buildFile));
        }

        private string GetBuildFile(IEnumerable<string> settingsContent, string projectPath, string basePath, string module)
        {
            // An alias is first turned back into its project path, so the search below uses
            // directories rather than display names.
            module = GetRealModuleName(module, settingsContent);

            var includeFlatModule =  string.Format(RegexIncludeFlatModule, Regex.Escape(module));
            var includeFlatRegex = new Regex(includeFlatModule, RegexOptions.Compiled);
            // A module named in an includeFlat line lives beside the root, so its search starts in
            // the parent of basePath.
            var isFlatModule = settingsContent.Any(s => includeFlatRegex.IsMatch(s));

            var buildFileNames = new List<string>() {"build.gradle", "build.gradle.kts"};
            foreach (var buildFileName in buildFileNames)
            {
                var searchDirs = !isFlatModule
                    ? new List<string>() {basePath}
                    : new List<string>() {Path.GetDirectoryName(basePath)};

                // Each colon-separated part of the module becomes a directory; basePath proj and
                // module libs:core give proj/libs/core/build.gradle.
                searchDirs.AddRange(module.Split(':'));
                searchDirs.Add(buildFileName);

                var relaveBuildFilePath = Path.Combine(searchDirs.ToArray());
                var absoluteBuildFilePath = Path.Combine(projectPath, relaveBuildFilePath);

                if (this._fileSystem.FileExists(absoluteBuildFilePath))
                    return relaveBuildFilePath;
            }

            // When neither standard file exists, the custom-name path is returned unchecked,
            // leaving AddModule's existence check to decide.
            return this.GetCustomBuildFile(basePath, module, settingsContent, isFlatModule);
        }

        private static string GetRealModuleName(string module, IEnumerable<string> settingsContent)
        {
            var findProjectLines =
                settingsContent.Where(line => line.StartsWith("findProject"));

            // Only the last path segment is treated as the alias to look up.
            var findProjectKey = module.Split(':').Last();

            var regexModuleAliasExtractorString = string.Format(RegexModulePathExtractorByAliasTemplate, Regex.Escape(findProjectKey));
            var regexModuleAliasExtractor = new Regex(regexModuleAliasExtractorString, RegexOptions.Compiled);
            // The first findProject line that matches the alias gives the project path.
            var match = findProjectLines.Select(line => regexModuleAliasExtractor.Match(line)).FirstOrDefault(m => m.Success);
            if (match != null)
            {
                // For module x:core-lib and the line findProject(':libs:core').name = 'core-lib',
                // the module becomes libs:core.
                module = match.Groups["path"].Value;
            }

            return module;
        }

        private string GetCustomBuildFile(string basePath, string module, IEnumerable<string> settingsContent, bool isFlatModule)
        {
            var buildFileName = this._settingsFileReader.GetModuleCustomBuildFileName(settingsContent, module);
            var searchDirs = !isFlatModule
                ? new List<string>() {basePath}
                : new List<string>() {Path.GetDirectoryName(basePath)};

            searchDirs.AddRange(module.Split(':'));
            // An empty custom name leaves the path ending at the module directory.
            searchDirs.Add(buildFileName);

            return Path.Combine(searchDirs.ToArray());
        }
    }
}
