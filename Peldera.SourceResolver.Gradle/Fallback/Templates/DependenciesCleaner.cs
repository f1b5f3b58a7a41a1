/*
 * Filters dependency lines by whether their Gradle variable is known, and rewrites ${name}
 * references as $name. Lines without '$' are always kept. A line with '$' is kept only if the name
 * captured after its first '$' is a key in the given table. Kept $-lines are appended after the
 * plain ones, which changes the order, and commas are trimmed from the last line.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Peldera.SourceResolver.Gradle.Fallback.Templates
{
    public sealed class DependenciesCleaner : IDependenciesCleaner
    {
        // Get ${somethingHere}
        private const string DependencyVariablePattern = "\\$\\{?(?<var>.*?)[\\'\\\"\\}]";

        // Get matching curly brackets ${somethingHere}
        private const string DependencyVariableWithBracketsPattern = @"\$\{(?<var>.*?)\}";

        public IEnumerable<string> RemoveDependenciesWithUndefinedVariables(IEnumerable<string> dependencies, IDictionary<string, string> variables)
        {
            var undefinedDependencies = dependencies.Where(l => l.Contains("$")).ToList();
            var finalDependencies = dependencies.Where(l => !l.Contains("$")).ToList();

            foreach (var d in undefinedDependencies)
            {
                // Example: 'implementation "g:a:$ver"' captures 'ver', the text up to the next
                // quote or '}'.
                var regexGroup = Regex.Match(d, DependencyVariablePattern).Groups["var"];
                var group = regexGroup.Success ? regexGroup.Value : string.Empty;
                if (variables.ContainsKey(group))
                {
                    finalDependencies.Add(d);
                }
            }

            if (finalDependencies.Count <= 0)
            {
                return finalDependencies;
            }

            var lastIndex = finalDependencies.Count - 1;
            finalDependencies[lastIndex] = finalDependencies[lastIndex].Trim(',');
            return finalDependencies;
        }

        public string CleanBrackets(string fileContent)
        {
            // '${ver}' becomes '$ver'; only the matched spans lose their braces.
            return Regex.Replace(fileContent, DependencyVariableWithBracketsPattern, m => RemoveBrackets(m.Value));
        }

        private string RemoveBrackets(string text)
        {
            var brackets = new[] { '{', '}' };

            foreach (var bracket in brackets)
            {
                text = text.Replace(bracket.ToString(), string.Empty);
            }

            return text;
        }
    }
}
