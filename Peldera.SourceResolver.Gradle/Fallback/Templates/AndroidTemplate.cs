/*
 * Rewrites Gradle build files from an embedded Android template, keeping only selected parts of
 * each original. ApplyTemplate first regenerates build.gradle in the working directory from the
 * passed content, then reads and regenerates each module's manifest under the project directory.
 * For each file, braces are stripped from ${...} references, the content is parsed into a node
 * tree, and the top-level buildscript, dependencies, ext, def, apply plugin and plugins nodes are
 * collected into line lists. Dependencies with undefined variables are dropped, the lists replace
 * @-placeholders in the template, leftover inner placeholders are blanked, and the result
 * overwrites the file.
 */
using System.IO;
using Peldera.SourceResolver.Gradle.Fallback.Models;
using Peldera.SourceResolver.Gradle.Fallback.Parser;
using Peldera.SourceResolver.Gradle.Models;
using Peldera.SourceResolver.Infrastructure.EmbeddedResources;
using Peldera.SourceResolver.Infrastructure.FileSystem;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Peldera.SourceResolver.Gradle.Fallback.Templates
{
    public sealed class AndroidTemplate : IFallbackTemplate
    {
        /// <summary>
        /// Four spaces per nesting level; each deeper block adds one more.
        /// </summary>
        private const string DefaultTab = "    ";

        private readonly IGradleParserService _parserService;
        private readonly IDependenciesCleaner _dependenciesCleaner;
        private readonly IFileSystem _fileSystem;
        public AndroidTemplate(IGradleParserService parserService, IDependenciesCleaner dependenciesCleaner, IFileSystem fileSystem)
        {
            _parserService = parserService;
            _dependenciesCleaner = dependenciesCleaner;
            _fileSystem = fileSystem;
        }

        public async Task ApplyTemplate(string projectDirectory, string workingDirectory, string fileContent, IEnumerable<GradleModule> modules)
        {
            // This file is written from the caller's fileContent, not read from disk.
            var buildFile = Path.Combine(workingDirectory, "build.gradle");
            GenerateFallbackTemplate(buildFile, fileContent);

            foreach (var m in modules)
            {
                // Path.Combine returns ManifestFile unchanged if it is an absolute path; the
                // module file is overwritten in place.
                buildFile = Path.Combine(projectDirectory, m.ManifestFile);
                fileContent = await GetFileContent(buildFile);
                GenerateFallbackTemplate(buildFile, fileContent);
            }
        }

        private async Task<string> GetFileContent(string buildFile)
        {
            var moduleFileContent = await _fileSystem.ReadAllLinesAsync(buildFile);
            // Rejoins with '\n' only, which is the newline the parser splits on.
            return string.Join('\n', moduleFileContent);
        }

        private string ReadAndroidFallbackTemplate()
        {
            // Read fresh on each call, so every regenerated file starts from an unfilled template.
            using (var resourceStream = new EmbeddedResourceKey<NamespaceProvider>("Resources.AndroidTemplate.gradle").OpenResourceStream())
            using (var reader = new StreamReader(resourceStream))
            {
                return reader.ReadToEnd();
            }
        }

        private void GenerateFallbackTemplate(string buildFile, string fileContent)
        {
            // Stripping braces first stops the parser from reading ${...} as a block: '${ver}'
            // becomes '$ver'.
            fileContent = _dependenciesCleaner.CleanBrackets(fileContent);
            var parseResult = _parserService.Parse(fileContent);
            var dependencies = new List<string>();
            var extVars = new List<string>();
            var defVars = new List<string>();
            var plugins = new List<string>();
            var applyPlugin = new List<string>();
            var newFileContent = ReadAndroidFallbackTemplate();

            // Only top-level nodes are examined, and the checks run in order, so a name containing
            // both 'ext' and 'def' counts as ext. Example: 'ext.a = 'x'' goes to extVars, and 'def
            // b = 1' goes to defVars.
            foreach (var gradleNode in parseResult.Children)
            {
                if (gradleNode.Name == "buildscript")
                {
                    newFileContent = ExtractBuildScript(gradleNode, newFileContent);
                    continue;
                }
                else if (gradleNode.Name == "dependencies")
                {
                    ExtractDependencies(gradleNode, dependencies, DefaultTab);
                    continue;
                }
                else if (gradleNode.Name.Contains("ext") && !gradleNode.Name.Contains("apply plugin:"))
                {
                    ExtractExtVariables(gradleNode, extVars, DefaultTab);
                    continue;
                }
                else if (gradleNode.Name.Contains("def"))
                {
                    defVars.Add(gradleNode.Name);
                    continue;
                }
                else if (gradleNode.Name.Contains("apply plugin:"))
                {
                    applyPlugin.Add(gradleNode.Name);
                    continue;
                }
                else if (gradleNode.Name.Contains("plugins"))
                {
                    ExtractPlugins(gradleNode, plugins, DefaultTab);
                }
            }

            // Both ext and def lines feed the name table that decides which $-dependencies
            // survive.
            var variables = GenerateVariablesPairs(extVars, defVars);
            var filteredDependencies = _dependenciesCleaner.RemoveDependenciesWithUndefinedVariables(dependencies, variables);
            // Top-level nodes of any other kind are not carried into the new file.
            newFileContent = ReplaceRootPlaceholders(plugins, applyPlugin, filteredDependencies, defVars, extVars, newFileContent);
            newFileContent = RemoveInnerPlaceHolders(newFileContent);
            // Writes synchronously, replacing any existing file.
            File.WriteAllText(buildFile, newFileContent);
        }

        /// <summary>
        /// Fills the inner placeholders from a buildscript block's children, indented two levels.
        /// Unlike the top level, the ext check here has no 'apply plugin:' exclusion, and def lines
        /// get one level of indent. If there are several buildscript nodes, the first one consumes
        /// the placeholders and later ones find none to replace.
        /// </summary>
        private string ExtractBuildScript(GradleNode node, string newFileContent)
        {
            const string innerDefaultTab = DefaultTab + DefaultTab;

            var buildScriptDependencies = new List<string>();
            var buildScriptExtVars = new List<string>();
            var buildScriptDefVars = new List<string>();

            foreach (var gradleNode in node.Children)
            {
                if (gradleNode.Name == "dependencies")
                {
                    ExtractDependencies(gradleNode, buildScriptDependencies, innerDefaultTab);
                }
                else if (gradleNode.Name.Contains("ext"))
                {
                    ExtractExtVariables(gradleNode, buildScriptExtVars, innerDefaultTab);
                }
                else if (gradleNode.Name.Contains("def"))
                {
                    buildScriptDefVars.Add(DefaultTab + gradleNode.Name);
                }
            }

            var variables = GenerateVariablesPairs(buildScriptExtVars, buildScriptDefVars);
            var filteredDependencies = _dependenciesCleaner.RemoveDependenciesWithUndefinedVariables(buildScriptDependencies, variables);
            newFileContent = ReplaceInnerPlaceholders(filteredDependencies, buildScriptDefVars, buildScriptExtVars, newFileContent);
            return newFileContent;
        }


        /// <summary>
        /// Given a node , extracts a list of dependencies inside node.
        /// </summary>
        private void ExtractDependencies(GradleNode node, ICollection<string> dependencies, string prefix = DefaultTab)
        {
            // A nested block is emitted as its name, then '{' and '}' lines at the same indent
            // around its children, which are one level deeper. Example with a four-space prefix:
            // 'implementation(x)' with child 'exclude y' gives '    implementation(x)', '    {', '
            // exclude y', '    }'.
            foreach (var currentNode in node.Children)
            {
                dependencies.Add(prefix + currentNode.Name);
                if (currentNode.Children.Any())
                {
                    dependencies.Add(prefix + "{");
                    ExtractDependencies(currentNode, dependencies, DefaultTab + prefix);
                    dependencies.Add(prefix + "}");
                }
            }
        }

        /// <summary>
        /// Given a node , extracts the ext variables inside node.
        /// </summary>
        private void ExtractExtVariables(GradleNode node, ICollection<string> extVars, string prefix = DefaultTab)
        {
            // A leaf is a one-line assignment such as 'ext.a = 1', which becomes 'a = 1'. Replace
            // removes every 'ext.' in the line, not only the leading one. A block node such as
            // 'ext' with children yields its child lines instead.
            if (node.Children.Count == 0)
            {
                var nodeWithoutExt = node.Name.Replace("ext.", string.Empty);
                extVars.Add(prefix + nodeWithoutExt);
                return;
            }

            foreach (var currentNode in node.Children)
            {
                extVars.Add(prefix + currentNode.Name);
                if (currentNode.Children.Any())
                {
                    extVars.Add(prefix + "{");
                    ExtractExtVariables(currentNode, extVars, DefaultTab + prefix);
                    extVars.Add(prefix + "}");
                }
            }
        }

        /// <summary>
        /// Same nesting layout as ExtractDependencies, applied to a plugins block.
        /// </summary>
        private void ExtractPlugins(GradleNode node, ICollection<string> plugins, string prefix = DefaultTab)
        {
            foreach (var currentNode in node.Children)
            {
                plugins.Add(prefix + currentNode.Name);
                if (currentNode.Children.Any())
                {
                    plugins.Add(prefix + "{");
                    ExtractPlugins(currentNode, plugins, DefaultTab + prefix);
                    plugins.Add(prefix + "}");
                }
            }
        }

        /// <summary>
        /// Only lines with exactly one '=' become pairs. For example, "a = 'x'" gives a → 'x',
        /// while "a = b == c" is skipped. If the same name appears twice, the last value is kept.
        /// </summary>
        private IDictionary<string, string> GenerateVariablesPairs(IEnumerable<string> extVars, IEnumerable<string> defVars)
        {
            var variables = new Dictionary<string, string>();
            var allVars = new List<string>();
            allVars.AddRange(extVars);
            allVars.AddRange(defVars);
            foreach (var allVar in allVars)
            {
                var parts = allVar.Split('=');
                if (parts.Length == 2)
                {
                    // Keys are the trimmed left side, including any leading 'def' keyword, so 'def
                    // x = 1' is stored under 'def x' with value '1'.
                    variables[parts[0].Trim()] = parts[1].Trim();
                }
            }
            return variables;
        }

        /// <summary>
        /// Joins the lines with '\n' and substitutes every occurrence of the placeholder; an empty
        /// list substitutes an empty string.
        /// </summary>
        private string Replace(string content, string oldValue, IEnumerable<string> stringsList)
        {
            return content.Replace(oldValue, string.Join('\n', stringsList));
        }

        private string ReplaceRootPlaceholders(IEnumerable<string> plugins, IEnumerable<string> applyPlugins, IEnumerable<string> dependencies, IEnumerable<string> defVars, IEnumerable<string> extVars, string newFileContent)
        {
            newFileContent = Replace(newFileContent, "@plugins", plugins);
            newFileContent = Replace(newFileContent, "@applyPlugin", applyPlugins);
            newFileContent = Replace(newFileContent, "@dependencies", dependencies);
            newFileContent = Replace(newFileContent, "@definitions", defVars);
            newFileContent = Replace(newFileContent, "@variables", extVars);
            return newFileContent;
        }

        private string ReplaceInnerPlaceholders(IEnumerable<string> innerDependencies, IEnumerable<string> innerDefVars, IEnumerable<string> innerExtVars, string newFileContent)
        {
            newFileContent = Replace(newFileContent, "@innerDependencies", innerDependencies);
            newFileContent = Replace(newFileContent, "@innerDefinitions", innerDefVars);
            newFileContent = Replace(newFileContent, "@innerVariables", innerExtVars);
            return newFileContent;
        }

        /// <summary>
        /// Needed when the file has no buildscript block, so that the template's inner markers
        /// never reach the output.
        /// </summary>
        private string RemoveInnerPlaceHolders(string newFileContent)
        {
            newFileContent = newFileContent.Replace("@innerDependencies", string.Empty);
            newFileContent = newFileContent.Replace("@innerDefinitions", string.Empty);
            newFileContent = newFileContent.Replace("@innerVariables", string.Empty);
            return newFileContent;
        }
    }
}
