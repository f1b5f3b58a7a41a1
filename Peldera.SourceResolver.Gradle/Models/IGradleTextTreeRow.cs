/*
 * Text-tree row contract whose Parse turns raw Gradle dependency output into a resolution result
 * of such rows. It takes a flag to ignore failed dependencies and optional scope collections that
 * default to null.
 */
using System.Collections.Generic;
using Peldera.SourceResolver.PackageManagersDomain.Models;
using Peldera.SourceResolver.PackageManagersDomain.TextTreeParser;

namespace Peldera.SourceResolver.Gradle.Models
{
    public interface IGradleTextTreeRow : ITextTreeRow
    {
        DependencyServiceResolutionResult<IGradleTextTreeRow> Parse(string rawOutput, bool ignoreFailedDependencies,
          ICollection<string> excludedScopes = null, ICollection<string> includedScopes = null,
          ICollection<string> devDependenciesScopes = null, ICollection<string> pluginDependenciesScopes = null);
    }

}
