/*
 * Helpers for running Gradle and checking Java: choosing the Gradle command and reading the major
 * Java version from a command's error output.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Peldera.SourceResolver.CommandExecution;
using Peldera.SourceResolver.PackageManagersDomain;
using Peldera.SourceResolver.PackageManagersDomain.Exceptions;

namespace Peldera.SourceResolver.Gradle
{
    public static class GradleUtils
    {
        /// <summary>
        /// Expects a quoted version such as version "17.0.2" or version "17"; the secondary
        /// part is optional.
        /// </summary>
        private static readonly Lazy<Regex> LazyJavaVersionRegex = new(() => new Regex(".+ version \"(?<Version>\\d+)(?:\\.(?<SecondaryVersion>\\d+))?[^\"]*\""));

        public static string GetGradleExecutionModule(bool useWrapper)
        {
            if (!useWrapper)
                return "gradle";
            // The wrapper is run as gradlew.bat on Windows and as ./gradlew from the working
            // directory elsewhere.
            return OperatingSystem.IsWindows() ? "gradlew.bat" : "./gradlew";
        }

        public static int ParseJavaVersion(CommandResult result)
        {
            // The first line of Error that matches the pattern is used; the pattern needs some
            // text before ' version'.
            var match = result.Error
                .Split(Environment.NewLine)
                .Select(line => LazyJavaVersionRegex.Value.Match(line))
                .FirstOrDefault(item => item.Success);

            // A leading 1 needs a secondary part, since the old scheme puts the major version
            // second: version "1.8.0_292" gives 8, version "17.0.2" gives 17, and a bare version
            // "1" throws.
            if (match?.Success != true ||
                !match.Groups["Version"].Success ||
                (match.Groups["Version"].Value == "1" && !match.Groups["SecondaryVersion"].Success))
            {
                throw new PrerequisiteException($"Could not evaluate the Java version from output: {result.Error}", ResolvingModuleType.Gradle);
            }

            var version = int.Parse(match.Groups["Version"].Value);
            if (version == 1)
                version = int.Parse(match.Groups["SecondaryVersion"].Value);

            return version;
        }
    }
}
