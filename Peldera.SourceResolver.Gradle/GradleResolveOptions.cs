/*
 * Carries the settings for one Gradle resolution unit: whether to run the wrapper, which build
 * file is the main one, and which submodules to resolve with it.
 */
using System.Collections.Generic;
using System.Linq;
using Peldera.SourceResolver.Gradle.Models;
using Peldera.SourceResolver.Infrastructure;
using Peldera.SourceResolver.PackageManagersDomain.Models;

namespace Peldera.SourceResolver.Gradle
{
    public sealed class GradleResolveOptions : ResolveOptions
    {
        public bool UseGradleWrapper { get; }
        public string MainGradle { get;}
        public bool IgnoreFailedPackages { get; } = true;
        public List<GradleModule> Modules { get; set; }

        public GradleResolveOptions(
            bool useGradleWrapper,
            string mainGradle,
            IEnumerable<GradleModule> modules) : base(DependencyType.Gradle, "GradleDependencyResolver")
        {
            this.UseGradleWrapper = useGradleWrapper;
            this.MainGradle = mainGradle;
            // A null module sequence becomes an empty list, so callers can filter Modules without
            // null checks.
            this.Modules = modules?.ToList() ?? new List<GradleModule>();
        }
    }
}
