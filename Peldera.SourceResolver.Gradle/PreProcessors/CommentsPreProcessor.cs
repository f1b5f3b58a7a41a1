/*
 * Strips Java-style comments from Gradle script text with two regular expressions, removing block
 * comments first and then line comments, each replaced with nothing.
 */
using System.Text.RegularExpressions;

namespace Peldera.SourceResolver.Gradle.PreProcessors
{
    public sealed class CommentsPreProcessor : IPreProcessor
    {
        private const string CommentBlockRegex = @"\/\*[\s\S]*?\*\/";
        private const string SingleLineCommentRegex = @"(?<!:)\/\/.*";

        public string PreProcess(string fileContent)
        {
            fileContent = Regex.Replace(fileContent, CommentBlockRegex, string.Empty, RegexOptions.Multiline | RegexOptions.IgnoreCase);
            return Regex.Replace(fileContent, SingleLineCommentRegex, string.Empty, RegexOptions.Multiline | RegexOptions.IgnoreCase);
        }
    }
}
