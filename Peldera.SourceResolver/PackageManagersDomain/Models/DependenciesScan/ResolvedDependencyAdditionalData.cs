/*
 * Holds extra identifying data that a ResolvedDependencyV2 carries in AdditionalData.
 */
namespace Peldera.SourceResolver.PackageManagersDomain.Models.DependenciesScan;

public sealed class ResolvedDependencyAdditionalData
{
    public string ArtifactId { get; set; }
    public string GroupId { get; set; }
}
