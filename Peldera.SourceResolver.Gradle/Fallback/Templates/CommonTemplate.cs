/*
 * Rewrites Gradle build scripts from an embedded common template: first the root script from the
 * given text, then each module's script read from disk. For each script, braces are stripped from
 * ${...} references, the text is parsed into a node tree, and the top-level nodes are sorted into
 * plugins, apply-plugin lines, dependencies, and ext and def variables, with a buildscript block
 * handled separately. Name-value pairs built from the ext and def lines decide which dependency
 * lines that reference a variable are kept. The collected lines then replace placeholders in a
 * fresh copy of the template, and the result overwrites the target file.
 */
using Peldera.SourceResolver.Gradle.Fallback.Models;
using Peldera.SourceResolver.Gradle.Fallback.Parser;
using Peldera.SourceResolver.Gradle.Models;
using Peldera.SourceResolver.Infrastructure.EmbeddedResources;
using Peldera.SourceResolver.Infrastructure.FileSystem;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Peldera.SourceResolver.Gradle.Fallback.Templates
{
    public sealed class CommonTemplate : IFallbackTemplate
    {
        /// <summary>
        /// One indentation level of four spaces. Nested output adds one more of these per level.
        /// </summary>
        private const string DefaultTab = "    ";

        private readonly IGradleParserService _parserService;
        private readonly IDependenciesCleaner _dependenciesCleaner;
        private readonly IFileSystem _fileSystem;
        public CommonTemplate(IGradleParserService parserService, IDependenciesCleaner dependenciesCleaner, IFileSystem fileSystem)
        {
            _parserService = parserService;
            _dependenciesCleaner = dependenciesCleaner;
            _fileSystem = fileSystem;
        }

        /// <summary>
        /// The root script is written to the working directory, and module scripts are rewritten in
        /// place under the project directory.
        /// </summary>
        public async Task ApplyTemplate(string projectDirectory, string workingDirectory, string fileContent, IEnumerable<GradleModule> modules)
        {
            // The root script is not read here. It is built from the content passed in and written
            // into the working directory.
            var buildFile = Path.Combine(workingDirectory, "build.gradle");
            GenerateFallbackTemplate(buildFile, fileContent);

            foreach (var m in modules)
            {
                // ManifestFile is combined with the project directory, so each module script is
                // read and then overwritten at the same path.
                buildFile = Path.Combine(projectDirectory, m.ManifestFile);
                // Modules are awaited one at a time, so each file is fully rewritten before the
                // next one is read.
                fileContent = await GetFileContent(buildFile);
                GenerateFallbackTemplate(buildFile, fileContent);
            }
        }

        private async Task<string> GetFileContent(string buildFile)
        {
            var moduleFileContent = await _fileSystem.ReadAllLinesAsync(buildFile);
            // Lines are joined with '\n' only, which is the separator the parser splits leaf nodes
            // on.
            return string.Join('\n', moduleFileContent);
        }

        private string ReadCommonFallbackTemplate()
        {
            // The template is read again for every script, because placeholders are replaced in
            // the returned text and each output needs an unfilled copy.
            using (var resourceStream = new EmbeddedResourceKey<NamespaceProvider>("Resources.CommonTemplate.gradle").OpenResourceStream())
            using (var reader = new StreamReader(resourceStream))
            {
                return reader.ReadToEnd();
            }
        }

        private void GenerateFallbackTemplate(string buildFile, string fileContent)
        {
            // Brackets in ${...} are removed first, because the parser splits blocks on braces.
            fileContent = _dependenciesCleaner.CleanBrackets(fileContent);
            // The parser's root node holds the script's top-level statements and blocks as its
            // children.
            var parseResult = _parserService.Parse(fileContent);
            var dependencies = new List<string>();
            var extVars = new List<string>();
            var defVars = new List<string>();
            var corePlugins = new List<string>();
            var applyPlugin = new List<string>();
            var newFileContent = ReadCommonFallbackTemplate();

            // Only top-level nodes are inspected, and the first matching branch wins, so "ext" is
            // checked before "def" and "plugins".
            foreach (var gradleNode in parseResult.Children)
            {
                // Name must equal "buildscript" exactly. Its contents fill the inner placeholders
                // in the template text directly. A second buildscript block adds nothing, because
                // the first one has already replaced every inner placeholder.
                if (gradleNode.Name == "buildscript")
                {
                    newFileContent = ExtractBuildScript(gradleNode, newFileContent);
                    continue;
                }
                else if (gradleNode.Name == "dependencies")
                {
                    // A block named exactly "dependencies" is flattened back into indented lines.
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
                    // Def lines are kept verbatim for output. The "def " prefix is stripped only
                    // when the variable pairs are built.
                    defVars.Add(gradleNode.Name);
                    continue;
                }
                else if (gradleNode.Name.Contains("apply plugin:"))
                {
                    // Lines whose text contains "ext" also reach this branch, because the ext
                    // branch excludes apply plugin lines. They are kept verbatim with no
                    // indentation.
                    applyPlugin.Add(gradleNode.Name);
                    continue;
                }
                else if (gradleNode.Name.Contains("plugins"))
                {
                    // Any top-level name containing "plugins" is treated as the plugins block, and
                    // its children are rebuilt as indented lines.
                    ExtractCorePlugins(gradleNode, corePlugins, DefaultTab);
                }
            }

            // Dependencies whose variables are not defined in this file are dropped.
            var variables = GenerateVariablesPairs(extVars, defVars);
            // For example, with ext line "    v = '1'" and dependency "    implementation
            // \"lib:$v\"", the key "v" exists, so the line is kept. A line referencing $w with no
            // w defined is dropped.
            var filteredDependencies = _dependenciesCleaner.RemoveDependenciesWithUndefinedVariables(dependencies, variables);
            // Def and ext lines are written as collected, with the def lines unindented and the
            // ext lines indented one level.
            newFileContent = ReplaceRootPlaceholders(applyPlugin, corePlugins, filteredDependencies, defVars, extVars, newFileContent);
            // Any inner placeholders that were not filled by a buildscript block are removed.
            newFileContent = RemoveInnerPlaceHolders(newFileContent);
            // The whole file is replaced with the filled template. Nothing from the original text
            // remains except the extracted lines.
            File.WriteAllText(buildFile, newFileContent);
        }

        /// <summary>
        /// Only the buildscript block's own dependencies, ext and def lines feed the inner
        /// placeholders, and top-level variables are not visible here. Children that match none of
        /// the three checks, such as a repositories block, are dropped.
        /// </summary>
        private string ExtractBuildScript(GradleNode node, string newFileContent)
        {
            // Buildscript content is nested one block deeper, so it uses two tabs.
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
                    // Def lines get one tab here, which is why their keys are trimmed.
                    buildScriptDefVars.Add(DefaultTab + gradleNode.Name);
                }
            }

            // A buildscript dependency that references a variable defined only at the top level is
            // dropped here.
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
            // This recursion rebuilds nested blocks, adding braces and one more tab per level.
            foreach (var currentNode in node.Children)
            {
                // For a block "foo { x }" under dependencies at one tab, this emits "    foo", "
                // {", "        x", "    }", in that order.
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
            // A leaf such as "ext.foo = 1" yields "foo = 1". A block yields its child lines
            // unchanged.
            if (node.Children.Count == 0)
            {
                // Every occurrence of "ext." is removed, not only a leading one.
                var nodeWithoutExt = node.Name.Replace("ext.", string.Empty);
                extVars.Add(prefix + nodeWithoutExt);
                return;
            }

            foreach (var currentNode in node.Children)
            {
                // Child lines are added unchanged. For example, "ext { v = '1' }" yields "    v =
                // '1'" with the given prefix.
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
        /// Uses the same flattening as ExtractDependencies: each child becomes a line, and any
        /// nested children are wrapped in braces one tab deeper.
        /// </summary>
        private void ExtractCorePlugins(GradleNode node, ICollection<string> plugins, string prefix = DefaultTab)
        {
            foreach (var currentNode in node.Children)
            {
                plugins.Add(prefix + currentNode.Name);
                if (currentNode.Children.Any())
                {
                    plugins.Add(prefix + "{");
                    ExtractCorePlugins(currentNode, plugins, DefaultTab + prefix);
                    plugins.Add(prefix + "}");
                }
            }
        }

        /// <summary>
        /// Lines with exactly one '=' become pairs, with "def " removed from the key, so "def v =
        /// '1'" gives v → '1'. A later duplicate name replaces the earlier value.
        /// </summary>
        private IDictionary<string, string> GenerateVariablesPairs(IEnumerable<string> extVars, IEnumerable<string> defVars)
        {
            var variables = new Dictionary<string, string>();
            var allVars = new List<string>();
            allVars.AddRange(extVars);
            allVars.AddRange(defVars);
            foreach (var allVar in allVars)
            {
                // For "    def v = '1'", the split gives "    def v " and " '1'". Lines with no
                // '=' or more than one, such as "a == b", give a length other than 2 and are
                // skipped.
                var parts = allVar.Split('=');
                if (parts.Length == 2)
                {
                    // Only the key side is checked for "def ", so a value containing that text is
                    // left alone. Removing it from "    def v " and trimming leaves the key "v".
                    if (parts[0].Trim().Contains("def "))
                    {
                        parts[0] = parts[0].Replace("def ", string.Empty);
                    }
                    variables[parts[0].Trim()] = parts[1].Trim();
                }
            }
            return variables;
        }

        private string Replace(string content, string oldValue, IEnumerable<string> stringsList)
        {
            // Every occurrence of the placeholder is replaced. An empty list leaves an empty
            // string where the placeholder stood.
            return content.Replace(oldValue, string.Join('\n', stringsList));
        }

        private string ReplaceRootPlaceholders(IEnumerable<string> applyPlugins, IEnumerable<string> corePlugins, IEnumerable<string> dependencies, IEnumerable<string> defVars, IEnumerable<string> extVars, string newFileContent)
        {
            // Each placeholder is replaced once, in this order. A collected line that itself
            // contained a later placeholder's text would also be substituted.
            newFileContent = Replace(newFileContent, "@applyPlugin", applyPlugins);
            newFileContent = Replace(newFileContent, "@corePlugins", corePlugins);
            newFileContent = Replace(newFileContent, "@dependencies", dependencies);
            newFileContent = Replace(newFileContent, "@definitions", defVars);
            newFileContent = Replace(newFileContent, "@variables", extVars);
            return newFileContent;
        }

        private string ReplaceInnerPlaceholders(IEnumerable<string> innerDependencies, IEnumerable<string> innerDefVars, IEnumerable<string> innerExtVars, string newFileContent)
        {
            // These placeholders are filled only when a buildscript block is present.
            newFileContent = Replace(newFileContent, "@innerDependencies", innerDependencies);
            newFileContent = Replace(newFileContent, "@innerDefinitions", innerDefVars);
            newFileContent = Replace(newFileContent, "@innerVariables", innerExtVars);
            return newFileContent;
        }

        private string RemoveInnerPlaceHolders(string newFileContent)
        {
            // Clears inner placeholders left when no buildscript block was found. After they are
            // filled, this finds nothing to remove.
            newFileContent = newFileContent.Replace("@innerDependencies", string.Empty);
            newFileContent = newFileContent.Replace("@innerDefinitions", string.Empty);
            newFileContent = newFileContent.Replace("@innerVariables", string.Empty);
            return newFileContent;
        }
    }
}
