/*
 * Turns textual Gradle dependency-tree output into flat dependency rows. Parse splits the output
 * at blank lines into one section per configuration, keeps sections according to the included and
 * excluded scope lists, and drops empty sections. It then parses each tree line into a new row
 * holding group, artifact, version, tree offset, and development and plugin flags. Rows with no
 * usable version are discarded. A FAILED row either throws or, when failures are ignored, marks
 * the whole result as partial. ToResolvedDependencyV2 converts a finished row into the shared
 * domain model.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Peldera.SourceResolver.PackageManagersDomain;
using Peldera.SourceResolver.PackageManagersDomain.Exceptions;
using Peldera.SourceResolver.PackageManagersDomain.Models;
using Peldera.SourceResolver.PackageManagersDomain.Models.DependenciesScan;
using Peldera.SourceResolver.PackageManagersDomain.TextTreeParser;
using Peldera.Infra;

namespace Peldera.SourceResolver.Gradle.Models
{
    public sealed class GradleTextTreeRow : IGradleTextTreeRow
    {
        /// <summary>
        /// These are the characters that open tree lines such as "+---", "|    " and "\---". They
        /// are also trimmed from both ends of a line before the offset and group id are read.
        /// </summary>
        private readonly char[] _dependencyCharsPrefix = { '+', '|', '\\' };
        /// <summary>
        /// A version containing any of these characters, such as "1.+" or "[1.0,2.0)", counts as a
        /// range, and its row is dropped.
        /// </summary>
        private readonly char[] _versionRangeDeclaration = { '+', '[', ']', '(', ')' };

        private string GroupId { get; set; }
        private string ArtifactId { get; set; }
        private string Version { get; set; }

        private bool Development { get; set; }
        private bool Plugin { get; set; }
        /// <summary>
        /// This holds the character offset where the coordinate starts, as computed by
        /// GetHierarchyLevel, so deeper tree lines get larger values.
        /// </summary>
        public int Hierarchy { get; set; }

        public bool ShouldBeIgnored { get; set; }

        private sealed class GroupDependencies
        {
            public string Group { get; set; }
            public IReadOnlyCollection<string> DependencyTextRows { get; set; }
        }

        public ResolvedDependencyV2 ToResolvedDependencyV2(bool isDirect)
        {
            // A new Guid is created on every call, so converting the same row twice yields two
            // different ids. The name is built as "group:artifact".
            return new ResolvedDependencyV2(Guid.NewGuid(), GroupId + ":" + ArtifactId, Version, isDirect, Development,
                ResolvingModuleType.Gradle, Plugin, false, new ResolvedDependencyAdditionalData()
                {
                    ArtifactId = ArtifactId,
                    GroupId = GroupId
                });
        }

        public DependencyServiceResolutionResult<IGradleTextTreeRow> Parse(string rawOutput, bool ignoreFailedDependencies, ICollection<string> excludedScopes = null, ICollection<string> includedScopes = null, ICollection<string> devDependenciesScopes = null, ICollection<string> pluginDependenciesScopes = null)
        {
            // Splitting on both "\n" and the platform newline handles LF and CRLF output. Blank
            // lines are kept as empty strings because they separate configuration sections.
            var gradleOutputRows = rawOutput.Split(new[] { "\n", Environment.NewLine }, StringSplitOptions.None);

            // Gradle's output contain independent dependencies lists per configuration
            var (isPartialResult, dependencies) = SplitGradleOutputByDependencyConfigurations(gradleOutputRows.ToList(), excludedScopes, includedScopes)
                .Where(deps => !ShouldIgnoreSection(deps.DependencyTextRows))
                .SelectMany(deps => deps.DependencyTextRows.Select(
                    dependencyRow => ParseSingleOutputLine(dependencyRow, deps.Group, ignoreFailedDependencies,
                        devDependenciesScopes, pluginDependenciesScopes)).Where(parseResult => parseResult.Item2 != null))
                .Aggregate((false, ImmutableList<IGradleTextTreeRow>.Empty), (result, rowResult) =>
                {
                    // Rows that came back null have already been filtered out. Failure flags are
                    // ORed together, so a single failed row marks the whole result partial while
                    // all rows are still returned. With no rows at all, the seed gives (false,
                    // empty).
                    var (hasFailedDependency, acc) = result;
                    var (fail, resolvedRow) = rowResult;
                    return (hasFailedDependency || fail, acc.Add(resolvedRow));
                });

            return new DependencyServiceResolutionResult<IGradleTextTreeRow>
            {
                Dependencies = dependencies,
                IsPartialResult = isPartialResult
            };
        }

        private IEnumerable<GroupDependencies> SplitGradleOutputByDependencyConfigurations(
            IReadOnlyCollection<string> gradleOutput, ICollection<string> excludedScopes, ICollection<string> includedScopes)
        {
            var result = new List<GroupDependencies>();
            if (gradleOutput == null || gradleOutput.Count == 0)
            {
                return result;
            }

            excludedScopes ??= new List<string>();
            includedScopes ??= new List<string>();

            // Starts at the line just before the first tree line, which is the configuration
            // header. That way, the first section begins with its name.
            var currentIndex = FindStartingIndex(gradleOutput);

            while (currentIndex < gradleOutput.Count)
            {
                // A section is the run of non-blank lines from currentIndex, and its first line is
                // the header. If currentIndex sits on a blank line, the group is empty and the
                // index advances by one.
                var group = gradleOutput.Skip(currentIndex).TakeWhile(c => !c.IsNullOrWhitespace()).ToList();
                if (group.Any())
                {
                    var configName = ParseConfigurationName(group.First());
                    // A non-empty include list takes precedence and the exclude list is then
                    // ignored. For example, with included {"runtimeClasspath"}, only that section
                    // is kept, even if it is also excluded.
                    if (((includedScopes.Count > 0) && includedScopes.Contains(configName)) ||
                        (!includedScopes.Any() && !excludedScopes.Contains(configName)))
                    {
                        result.Add(new GroupDependencies() { Group = configName, DependencyTextRows = group.Skip(1).ToList() });
                    }
                }

                // The extra 1 skips the blank line that ended the section.
                currentIndex += group.Count + 1;
            }

            return result;
        }

        /// <summary>
        /// Finds the proper starting index of the items that are relevant after <b>Gradle</b> is executed.
        /// </summary>
        /// <param name="gradleOutput">Array of items.</param>
        /// <returns>The index of the line preceding the first dependency row, or the item count if there is none.</returns>
        private int FindStartingIndex(IReadOnlyCollection<string> gradleOutput)
        {
            var linesAndItems = gradleOutput.Select((line, index) => new { line, index }).Where(tuple => _dependencyCharsPrefix.Any(tuple.line.StartsWith)).Select(tuple => tuple.index);
            // If no line starts with a tree character, this returns the count, so the split loop
            // produces no sections.
            return !linesAndItems.Any() ? gradleOutput.Count : linesAndItems.First() - 1;
        }

        private bool ShouldIgnoreSection(IReadOnlyCollection<string> flatDependencies)
        {
            // A section is dropped when it has no rows, when its first row is Gradle's "No
            // dependencies", or when its first row lacks the "-- " marker.
            return flatDependencies.IsNullOrEmpty()
                   || flatDependencies.First().Equals("No dependencies")
                   || GetHierarchyLevel(flatDependencies.First().Trim()) < 0;
        }

        /// <summary>
        /// Parse a single row of the output. Each non-empty row should represent exactly one dependency.
        ///
        /// Will return null of the dependency is empty due to a common gradle output.
        /// </summary>
        private (bool, IGradleTextTreeRow) ParseSingleOutputLine(string flatDependencyLine,
            string dependencyGroup, bool ignoreFailedDependencies, ICollection<string> devDependenciesScopes, ICollection<string> pluginDependenciesScopes)
        {
            ExtractGradleDependencyProperties(flatDependencyLine, out var groupId, out var artifactId, out var version,
                out var hierarchyIndex, out var fail);

            pluginDependenciesScopes ??= new List<string>();

            var isPlugin = pluginDependenciesScopes.Contains(dependencyGroup);

            // Local project rows return before the version and failure checks. They get version
            // "1" and are marked as development and ShouldBeIgnored, and they never count as
            // failed.
            if (groupId.EqualsIgnoreCase("project"))
            {
                return (false, new GradleTextTreeRow()
                {
                    GroupId = groupId,
                    ArtifactId = artifactId,
                    Version = "1",
                    Hierarchy = hierarchyIndex,
                    Development = true,
                    Plugin = isPlugin,
                    ShouldBeIgnored = true
                });
            }

            var rangeVersion = version.Any(c => _versionRangeDeclaration.Contains(c));

            // There is cases where Gradle does not list all the dependencies, it list  transitive project dependencies do not have a version specified if they're local.
            var hasUnparsedTransitiveDependencies = version.IsNullOrWhitespace() | rangeVersion;
            // Rows with an empty or range version come back as (false, null). Parse filters them
            // out, and they do not make the result partial.
            if (hasUnparsedTransitiveDependencies)
            {
                return (false, null);
            }

            // Some projects fail to Sync during Gradle process, that might cause false negative results. false if should fail.
            if (fail && !ignoreFailedDependencies)
            {
                // When failures are not ignored, one FAILED row aborts the whole Parse call with
                // this exception.
                throw new PrivateArtifactoryInaccessibleException($"Gradle failed to resolve {groupId} {artifactId} {version}", ResolvingModuleType.Gradle, "", "", "");
            }

            devDependenciesScopes ??= new List<string>();

            // The development check matches case-insensitively on "test" or "development" in the
            // configuration name, so "testRuntimeClasspath" qualifies. It also matches when the
            // name is an entry of devDependenciesScopes.
            var isDevelopment = dependencyGroup.ToLower().Contains("test")
                                || dependencyGroup.ToLower().Contains("development")
                                || devDependenciesScopes.Contains(dependencyGroup);

            var gradleRow = new GradleTextTreeRow() { GroupId = groupId, ArtifactId = artifactId, Version = version, Hierarchy = hierarchyIndex, Development = isDevelopment, Plugin = isPlugin};

            // The fail flag can only be true here when ignoreFailedDependencies is set, because
            // otherwise the method would already have thrown.
            return (fail, gradleRow);
        }

        private void ExtractGradleDependencyProperties(string flatDependencyLine, out string groupId, out string artifactId, out string version, out int hierarchyIndex, out bool fail)
        {
            // TrimEnd runs before the split so trailing spaces do not end up in the version.
            var splitedLines = flatDependencyLine.TrimEnd().Split(':');
            hierarchyIndex = GetHierarchyLevel(flatDependencyLine);

            groupId = splitedLines[0].Trim(_dependencyCharsPrefix).Substring(hierarchyIndex).Trim();
            artifactId = string.Empty;
            version = string.Empty;
            fail = false;
            // For three parts, the version comes from the last "->" part. For example, "+---
            // com.x:lib:1.0 -> 1.2 (*)" gives group "com.x", artifact "lib" and version "1.2".
            // With fewer than two parts, only the group id is set.
            switch (splitedLines.Length)
            {
                case 3:
                    artifactId = splitedLines[1].Trim();
                    var resolutions = splitedLines[2].Split("->");
                    if (resolutions.Last().EndsWith("FAILED", StringComparison.OrdinalIgnoreCase))
                    {
                        fail = true;
                    }
                    version = CleanVersion(resolutions.Last());
                    break;
                case < 2:
                    return;
            }

            // Two-part lines such as "com.x:lib -> 1.2" take the artifact and version from either
            // side of "->". On three-part lines, the second part normally has no "->", so this
            // leaves the earlier values unchanged.
            var groupsBy = splitedLines[1].Split("->");

            switch (groupsBy.Length)
            {
                case 2:
                    artifactId = groupsBy[0].Trim();
                    if (groupsBy[1].EndsWith("FAILED", StringComparison.OrdinalIgnoreCase))
                    {
                        fail = true;
                    }
                    version = CleanVersion(groupsBy[1]);
                    break;
            }

            // It happens with transitive dependency to non-external module. That is probably something wrong.
            if (splitedLines.Length == 2 && splitedLines[0].EndsWith("project"))
            {
                artifactId = splitedLines[1];
            }
        }

        /// <summary>
        /// Strips Gradle's "(n)", "(*)", "(c)" and "FAILED" markers and trims the result, so "1.2
        /// (*)" becomes "1.2".
        /// </summary>
        private static string CleanVersion(string originalVersion)
        {
            return originalVersion.Replace("(n)", "")
                .Replace("(*)", "")
                .Replace("(c)", "")
                .Replace("FAILED", string.Empty)
                .Trim();
        }

        /// <summary>
        /// Worked examples: "+--- a:b:1" trims to "--- a:b:1", where "-- " is found at 1, giving 4.
        /// "|    +--- a:b:1" trims to "    +--- a:b:1", where "-- " is found at 6, giving 9. A line
        /// with no marker gives -1.
        /// </summary>
        private int GetHierarchyLevel(string flatDependencyLine)
        {
            const string escapedDash = "-- ";

            var groupIndex = flatDependencyLine.Trim(_dependencyCharsPrefix).IndexOf(escapedDash, StringComparison.Ordinal);
            return groupIndex < 0 ? groupIndex : groupIndex + escapedDash.Length;
        }

        /// <summary>
        /// For example, "compileClasspath - Compile classpath for source set 'main'." gives
        /// "compileClasspath". If there is no " - ", or it sits at index 0, the whole line is
        /// returned.
        /// </summary>
        private static string ParseConfigurationName(string firstLine)
        {
            const string propertyExplanation = " - ";
            var indexOf = firstLine.IndexOf(propertyExplanation, StringComparison.Ordinal);

            return indexOf < 1 ? firstLine : firstLine.Substring(0, indexOf);
        }
    }
}
