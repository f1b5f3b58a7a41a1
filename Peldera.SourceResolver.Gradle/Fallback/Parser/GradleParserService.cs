/*
 * Turns Gradle build script text into a GradleNode tree by splitting on braces and newlines. The
 * content is cleaned first: a keyed comments pre-processor runs, then leading and trailing spaces
 * on each line are stripped, then lines that start with a newline are removed. A single character
 * scan then makes the text before '{' a block node that becomes current, the text before a newline
 * a leaf, and '}' a step back to the parent. Tabs and carriage returns are dropped, so they never
 * reach node names.
 */
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Autofac.Features.Indexed;
using Peldera.SourceResolver.Gradle.Fallback.Models;
using Peldera.SourceResolver.Gradle.PreProcessors;

namespace Peldera.SourceResolver.Gradle.Fallback.Parser
{
    public sealed class GradleParserService : IGradleParserService
    {
        private const string WhiteSpacesAtBeginOfLineRegex = @"^ +";
        private const string WhiteSpacesAtEndOfLineRegex = @" +$";
        private const string EmptyLineRegex = @"^\n";

        private readonly IPreProcessor _commentsPreProcessor;

        public GradleParserService(IIndex<string, IPreProcessor> preProcessors)
        {
            // Picks the pre-processor registered under this key in the keyed collection.
            _commentsPreProcessor = preProcessors["CommentsPreProcessor"];
        }

        public GradleNode Parse(string fileContent)
        {
            fileContent = CleanFileContent(fileContent);

            TextReader reader = new StringReader(fileContent);

            var root = new GradleNode("RootNode");
            var currentNode = root;
            var curString = new StringBuilder();

            // Peek returns -1 once the input is used up, which ends the loop.
            while (reader.Peek() > 0)
            {
                var ch = (char)reader.Read();
                switch (ch)
                {
                    case '\n':
                        var valueForNewLineChar = FormatString(curString);
                        if (!string.IsNullOrEmpty(valueForNewLineChar))
                        {
                            currentNode.AppendChildNode(new GradleNode(valueForNewLineChar, currentNode));
                        }

                        curString = new StringBuilder();
                        break;
                    // Example: 'android {' adds a child named 'android', and later lines nest
                    // under it. A bare '{' with no preceding text opens no node, so its contents
                    // stay in the current node.
                    case '{':
                        var valueForOpenCurlyBracket = FormatString(curString);
                        if (!string.IsNullOrEmpty(valueForOpenCurlyBracket))
                        {
                            var innerNode = new GradleNode(valueForOpenCurlyBracket, currentNode);
                            currentNode.AppendChildNode(innerNode);
                            currentNode = innerNode;
                        }

                        curString = new StringBuilder();
                        break;
                    case '}':
                        var valueForCloseCurlyBracket = FormatString(curString);
                        if (!string.IsNullOrEmpty(valueForCloseCurlyBracket))
                        {
                            currentNode.AppendChildNode(new GradleNode(valueForCloseCurlyBracket, currentNode));
                        }
                        // Falls back to root when the current node has no parent, so a stray '}'
                        // at top level keeps parsing at root.
                        currentNode = currentNode.GetParent() ?? root;
                        curString = new StringBuilder();
                        break;
                    case '\t':
                    case '\r':
                        break;
                    default:
                        curString.Append(ch);
                        break;
                }
            }

            // Flushes text that follows the last newline or brace, for input without a trailing
            // newline.
            var valueForEndOfInput = FormatString(curString);
            if (!string.IsNullOrEmpty(valueForEndOfInput))
            {
                currentNode.AppendChildNode(new GradleNode(valueForEndOfInput, currentNode));
            }

            return root;
        }

        private string CleanFileContent(string fileContent)
        {
            fileContent = _commentsPreProcessor.PreProcess(fileContent);
            fileContent = RemoveWhiteSpaces(fileContent);
            return RemoveEmptyLines(fileContent);
        }

        private string RemoveEmptyLines(string fileContent)
        {
            // With Multiline, ^ matches at each line start, so a newline that starts a line is
            // removed. Example: 'a\n\nb' becomes 'a\nb'.
            return Regex.Replace(fileContent, EmptyLineRegex, string.Empty, RegexOptions.Multiline | RegexOptions.IgnoreCase);
        }

        private string RemoveWhiteSpaces(string fileContent)
        {
            // Matches spaces only; tabs survive here and are dropped later in the scan.
            fileContent = Regex.Replace(fileContent, WhiteSpacesAtBeginOfLineRegex, string.Empty, RegexOptions.Multiline | RegexOptions.IgnoreCase);
            return Regex.Replace(fileContent, WhiteSpacesAtEndOfLineRegex, string.Empty, RegexOptions.Multiline | RegexOptions.IgnoreCase);
        }

        private string FormatString(StringBuilder sb)
        {
            var content = sb.ToString();
            // Trim also removes the space left before a brace, so 'android {' yields 'android'.
            return content.Trim();
        }
    }
}
