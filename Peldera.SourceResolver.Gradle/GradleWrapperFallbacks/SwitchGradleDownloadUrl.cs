/*
 * Rewrites the distributionUrl line of the Gradle wrapper properties under the project root so it
 * downloads from services.gradle.org. Without a version, it keeps the archive name from the
 * current URL. With a version, it builds "gradle-<version>-bin.zip" and writes the result at the
 * same line index.
 */
using System;
using System.Linq;
using Peldera.SourceResolver.Gradle.Models;
using Peldera.SourceResolver.PackageManagersDomain.Exceptions;

namespace Peldera.SourceResolver.Gradle.GradleWrapperFallbacks
{
    public sealed class SwitchGradleDownloadUrl : IFallback
    {
        private readonly string _projectRoot;
        private readonly string? _gradleVersion;

        public SwitchGradleDownloadUrl(string projectRoot, string? gradleVersion = null)
        {
            _projectRoot = projectRoot;
            _gradleVersion = gradleVersion;
        }

        public void Apply()
        {
            var (entry, index) = GradleWrapperUtil.GetDistributionUrlEntry(_projectRoot);

            // For example, an entry ending in "gradle-7.4-all.zip" with no version keeps
            // "gradle-7.4-all.zip", while version "8.1" gives "gradle-8.1-bin.zip". The "\:" in
            // the URL is the properties-file escape for a colon.
            var gradleZip = string.IsNullOrEmpty(_gradleVersion) ? entry.Split("/").Last() : $"gradle-{_gradleVersion}-bin.zip";
            var distributionUrlEntry = @"distributionUrl=https\://services.gradle.org/distributions/" + gradleZip;

            GradleWrapperUtil.ReplaceLine(_projectRoot, distributionUrlEntry, index);
        }
    }
}
