/*
 * Static helpers over a project's Gradle wrapper files. They check that a wrapper script (Unix or
 * Windows), the wrapper jar and the properties file all exist. They find the distributionUrl line
 * and its index in gradle-wrapper.properties and read the major Gradle version from it. They can
 * also overwrite a single line of that file. The index returned by GetDistributionUrlEntry is what
 * callers pass to ReplaceLine, so the file must not change between the two calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Peldera.SourceResolver.PackageManagersDomain;
using Peldera.SourceResolver.PackageManagersDomain.Exceptions;

namespace Peldera.SourceResolver.Gradle.Models
{
    public static class GradleWrapperUtil
    {
        private static readonly string WrapperJarPath = Path.Combine("gradle", "wrapper", "gradle-wrapper.jar");
        private static readonly string WrapperPropertiesPath = Path.Combine("gradle", "wrapper", "gradle-wrapper.properties");
        /// <summary>
        /// The regex is built on first use. It captures the single digit after "gradle-", so
        /// ".../gradle-7.4.2-bin.zip" yields "7".
        /// </summary>
        private static readonly Lazy<Regex> LazyGradleVersionRegex = new Lazy<Regex>(() => new Regex(@".+/gradle-(?<Version>\d)\.\d.+\.zip"));

        private const string WrapperScriptUnixBasedPath = "gradlew";
        private const string WrapperScriptWindowsPath = "gradlew.bat";
        private const string DistributionUrlKey = "distributionurl";
        private const string VersionGroupKey = "Version";

        public static bool IsWrapperInstalled(string baseDirectory)
        {
            return (File.Exists(Path.Combine(baseDirectory, WrapperScriptUnixBasedPath)) || File.Exists(Path.Combine(baseDirectory, WrapperScriptWindowsPath))) &&
                   File.Exists(Path.Combine(baseDirectory, WrapperJarPath)) && File.Exists(Path.Combine(baseDirectory, WrapperPropertiesPath));
        }

        public static (string entry, int index) GetDistributionUrlEntry(string basePath)
        {
            // The key is matched case-insensitively at the start of the line. If no line matches,
            // the default tuple (null, 0) is returned.
            return ReadLines(basePath).Select((line, index) => (line, index)).FirstOrDefault(x => x.line.ToLower().StartsWith(DistributionUrlKey));
        }

        public static int EvaluateGradleVersionInUse(string baseDirectory)
        {
            var (entry, _) = GetDistributionUrlEntry(baseDirectory);

            // This catches both a missing distributionUrl line, where the entry is null, and a
            // blank one.
            if (string.IsNullOrWhiteSpace(entry))
            {
                throw new PrerequisiteException($"Cannot find the Gradle wrapper distribution URL inside the directory {baseDirectory}", ResolvingModuleType.Gradle);
            }

            var match = LazyGradleVersionRegex.Value.Match(entry);

            if (!match.Success || !match.Groups[VersionGroupKey].Success)
            {
                throw new PrerequisiteException($"Cannot evaluate the Gradle wrapper version from distribution URL entry: {entry}", ResolvingModuleType.Gradle);
            }

            // The capture is exactly one digit, so the result is always between 0 and 9.
            return int.Parse(match.Groups[VersionGroupKey].Value);
        }

        public static void ReplaceLine(string basePath, string text, int index)
        {
            // The lines are fully read into an array before the same file is rewritten. An index
            // beyond the line count throws IndexOutOfRangeException.
            var lines = ReadLines(basePath).ToArray();
            lines[index] = text;

            WriteLines(basePath, lines);
        }

        private static IEnumerable<string> ReadLines(string basePath)
        {
            return File.ReadLines(Path.Combine(basePath, WrapperPropertiesPath));
        }

        private static void WriteLines(string basePath, IEnumerable<string> lines)
        {
            File.WriteAllLines(Path.Combine(basePath, WrapperPropertiesPath), lines);
        }
    }
}
