/*
 * Rewrites the legacy task shorthand that attaches a closure with << into the equivalent doLast
 * block, using one precompiled regex that matches only brace-balanced closures.
 */
using System.Text.RegularExpressions;
using Peldera.Infra;

namespace Peldera.SourceResolver.Gradle.PreProcessors
{
    public sealed class DeprecatedMethodsPreProcessor : IPreProcessor
    {
        private readonly Regex _preprocessorRegexTask;
        /// <summary>
        /// Balancing groups push n on each { and pop it on each }, and (?(n)(?!)) rejects
        /// unbalanced text; example: x &lt;&lt; { a { b } } becomes x { doLast{ a { b } }}.
        /// </summary>
        private const string Pattern = @"<<\s*\{(?<inner>(?>[^{}]+|\{(?<n>)|}(?<-n>))*(?(n)(?!)))}";

        public DeprecatedMethodsPreProcessor()
        {
            _preprocessorRegexTask = new Regex(Pattern, RegexOptions.Multiline | RegexOptions.Compiled);
        }

        public string PreProcess(string fileContent)
        {
            if (fileContent.IsNullOrEmpty())
            {
                return fileContent;
            }

            var isDeprecatedCode = _preprocessorRegexTask.IsMatch(fileContent);
            if (!isDeprecatedCode)
            {
                return fileContent;
            }

            fileContent = _preprocessorRegexTask.Replace(fileContent, "{ doLast{${inner}}}");
            return fileContent;
        }
    }
}
